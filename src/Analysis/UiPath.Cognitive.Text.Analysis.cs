using System;

namespace UiPath.Cognitive.Text.Analysis
{
    //
    // Summary:
    //     Specifies one of the supported text analysis engines.
    public enum Engine
    {
        //
        // Summary:
        //     Specifies the Google text analysis engine.
        Google = 0,
        //
        // Summary:
        //     Specifies the Microsoft text analysis engine.
        Microsoft = 1,
        //
        // Summary:
        //     Specifies the IBM Watson text analysis engine.
        IbmWatson = 2,
        //
        // Summary:
        //     Specifies the IBM Watson Natural Language Understanding text analysis engine.
        IbmWatsonNlu = 3,
        //
        // Summary:
        //     Specifies the Stanford Core NLP text analysis engine.
        StanfordCoreNlp = 4,
        //
        // Summary:
        //     Specifies an external text analysis engine.
        External = 255,
    }

    //
    // Summary:
    //     Specifies the types of analyses that the Google text analysis offers.
    [Flags]
    public enum GoogleAnalysisTypes
    {
        //
        // Summary:
        //     Specifies no analysis.
        None = 0,
        //
        // Summary:
        //     Specifies language identification.
        Language = 1,
        //
        // Summary:
        //     Specifies sentiment analysis.
        Sentiment = 2,
        //
        // Summary:
        //     Specifies sentence identification.
        Sentences = 4,
        //
        // Summary:
        //     Specifies entity identification.
        Entities = 8
    }

    //
    // Summary:
    //     Exposes the options pertaining to a text analysis request.
    public interface IOptions
    {
        //
        // Summary:
        //     Gets the type of the requested analysis.
        Enum AnalysisType { get; }
        //
        // Summary:
        //     Gets the security token required for making a request to the text analysis service.
        string Key { get; }
        //
        // Summary:
        //     Gets the base URL to the text analysis service that should be used for performing
        //     analysis.
        string BaseServiceUrl { get; }
        //
        // Summary:
        //     Gets the username required for making a request to the text analysis service.
        string Username { get; }
        //
        // Summary:
        //     Gets the password required for making a request to the text analysis service.
        string Password { get; }
        //
        // Summary:
        //     Gets the language of the input text.
        string TextLanguage { get; }
        //
        // Summary:
        //     Gets the version of the text analysis service that should be used.
        string ServiceVersion { get; }
        //
        // Summary:
        //     Gets the System.Threading.CancellationToken that may be used to cancel an ongoing
        //     request to the text analysis service.
        System.Threading.CancellationToken CancelToken { get; }
    }

    //
    // Summary:
    //     Exposes the outcome of a natural language processing operation.
    public interface IResult
    {
        //
        // Summary:
        //     Gets the language of the input text.
        string Language { get; }
        //
        // Summary:
        //     Gets the result of the processing request in the raw form as returned by the
        //     engine.
        string RawResult { get; }
        //
        // Summary:
        //     Gets the error message that was returned by the text analysis service, or null
        //     if no error occurred.
        string Error { get; }
    }

    //
    // Summary:
    //     Exposes the entry point for a text analysis service.
    public interface ITextService
    {
        //
        // Summary:
        //     Analyzes the provided text using the specified options.
        //
        // Parameters:
        //   text:
        //     The text to analyze.
        //
        //   options:
        //     The options pertaining to the text that needs processing and the natural language
        //     processing engine.
        //
        // Returns:
        //     An object that represents the result of the processing.
        IResult Analyze(string text, IOptions options);
    }

    //
    // Summary:
    //     Specifies the types of analyses that the IBM Watson text analysis offers.
    [Flags]
    public enum IbmWatsonAnalysisTypes
    {
        //
        // Summary:
        //     Specifies no analysis.
        None = 0,
        //
        // Summary:
        //     Specifies language identification.
        Language = 1,
        //
        // Summary:
        //     Specifies sentiment analysis.
        Sentiment = 2,
        //
        // Summary:
        //     Specifies keyword identification.
        Keywords = 4,
        //
        // Summary:
        //     Specifies entity identification.
        Entities = 8
    }

    //
    // Summary:
    //     Specifies the types of analyses that the IBM Watson Natural Language Understanding
    //     text analysis offers.
    [Flags]
    public enum IbmWatsonNluAnalysisTypes
    {
        //
        // Summary:
        //     Specifies no analysis.
        None = 0,
        //
        // Summary:
        //     Specifies category classification.
        Categories = 1,
        //
        // Summary:
        //     Specifies concept tagging.
        Concepts = 2,
        //
        // Summary:
        //     Specifies entity identification.
        Entities = 4,
        //
        // Summary:
        //     Specifies keyword identification.
        Keywords = 8,
        //
        // Summary:
        //     Specifies sentiment analysis.
        Sentiment = 16
    }

    //
    // Summary:
    //     Predefined analysis types that the Microsoft text analysis offers.
    [Flags]
    public enum MicrosoftAnalysisTypes
    {
        //
        // Summary:
        //     No analysis
        None = 0,
        //
        // Summary:
        //     Identifying the language
        Language = 1,
        //
        // Summary:
        //     Sentiment analysis
        Sentiment = 2,
        //
        // Summary:
        //     Recognizes key phrases
        KeyPhrases = 4
    }

    //
    // Summary:
    //     Specifies the types of analyses that the Stanford Core NLP text analysis offers.
    [Flags]
    public enum StanfordCoreNlpAnalysisTypes
    {
        //
        // Summary:
        //     Specifies no analysis.
        None = 0,
        //
        // Summary:
        //     Specifies truecase analysis that determines the words in a text that should be
        //     capitalized.
        TrueCase = 1,
        //
        // Summary:
        //     Specifies lemma analysis that determines the lemmas of words in a text.
        WordLemmas = 2,
        //
        // Summary:
        //     Specifies OpenIE analysis that extracts simple facts from a text.
        OpenIE = 4,
        //
        // Summary:
        //     Specifies part-of-speech analysis that identified all parts of speech in a text.
        PartsOfSpeech = 8,
        //
        // Summary:
        //     Specifies named-entity analysis that identifies all entities in a text.
        NamedEntities = 16,
        //
        // Summary:
        //     Specifies sentiment analysis.
        Sentiment = 32
    }
}
