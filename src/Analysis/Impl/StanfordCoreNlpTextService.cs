/*
 * Sends one text to a Stanford CoreNLP server and maps its JSON annotation into a
 * StanfordCoreNlpResult. Process builds the annotator list from the analysis flags and encodes it,
 * with the output format and text language, into the URL query. It then posts the text as plain
 * UTF-8 with the caller's credentials. The reply is read in full and handed to ParseResponse,
 * which deserializes it into the nested lower-case classes and calls ResponseDocument.PutResult.
 * That method converts each sentence through AddSentencesToStanfordCoreNlpSentenceList, with its
 * tokens and, when their flags are set, its sentiment and OpenIE triples.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace UiPath.Cognitive.Text.Analysis.Impl
{
    internal class StanfordCoreNlpTextService : TextService
    {
        #region Annotator constants

        /// <summary>
        /// Annotator names that Process writes into the annotators property of the request.
        /// </summary>
        private const string Tokenize = "tokenize";
        private const string TrueCase = "truecase";
        private const string POS = "pos";
        private const string Lemmas = "lemma";
        private const string Ssplit = "ssplit";
        private const string NatLog = "natlog";
        private const string OpenIE = "openie";
        private const string NER = "ner";
        private const string Sentiment = "sentiment";

        /// <summary>
        /// Query building blocks: properties={ opens a JSON object that Process closes with }, and
        /// the pipeline language follows as a separate query parameter.
        /// </summary>
        private const string OutputFormat = "outputFormat";
        private const string Json = "json";
        private const string Annotators = "annotators";
        private const string Properties = "properties={";
        private const string PipelineLanguage = "&pipelineLanguage=";

        #endregion

        /// <summary>
        /// A single result per instance. Each successful parse replaces Sentences, while RawResult
        /// and Error accumulate across calls.
        /// </summary>
        private StanfordCoreNlpResult _engineResult = new StanfordCoreNlpResult();

        protected override Result Result => _engineResult;

        protected override void Process(string text, IOptions options)
        {
            // Annotators are joined in the order they are added. With TrueCase and Sentiment set,
            // the list becomes tokenize,ssplit,natlog,truecase,sentiment.
            var annotators = new List<string>();
            var inputProperties = new Dictionary<string, string>();

            //always requested
            annotators.Add(Tokenize);
            annotators.Add(Ssplit);
            annotators.Add(NatLog);

            //only if requested
            if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.TrueCase))
            {
                annotators.Add(TrueCase);
            }

            if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.WordLemmas))
            {
                annotators.Add(Lemmas);
            }

            if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.PartsOfSpeech))
            {
                annotators.Add(POS);
            }

            if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.OpenIE))
            {
                annotators.Add(OpenIE);
            }

            if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.NamedEntities))
            {
                annotators.Add(NER);
            }

            if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.Sentiment))
            {
                annotators.Add(Sentiment);
            }

            // The output format is fixed to json because ParseResponse reads the body as JSON.
            inputProperties.Add(OutputFormat, Json);
            inputProperties.Add(Annotators, string.Join(",", annotators));

            // With the three base annotators and language en, this yields
            // properties={"outputFormat":"json","annotators":"tokenize,ssplit,natlog"}&pipelineLanguage=en.
            string paramString = Properties + string.Join(",", inputProperties.Select(kvp => $"\"{kvp.Key}\":\"{kvp.Value}\"")) + "}" + PipelineLanguage + options.TextLanguage;

            var uriBuilder = new UriBuilder(options.BaseServiceUrl);
            // Setting Query replaces any query string already present in BaseServiceUrl.
            uriBuilder.Query = paramString;

            WebRequest request = WebRequest.Create(uriBuilder.Uri);
            // Username and password are attached as network credentials for this request.
            request.Credentials = new NetworkCredential(options.Username, options.Password);
            request.Method = "POST";
            byte[] byteData = Encoding.UTF8.GetBytes(text);
            request.ContentType = "text/plain; charset=utf-8";
            // ContentLength is the UTF-8 byte count, not the character count, and it is set before
            // the request stream is opened. For example, café is 4 characters but 5 bytes.
            request.ContentLength = byteData.Length;
            using (Stream postStream = request.GetRequestStream())
                postStream.Write(byteData, 0, byteData.Length);

            // For an HTTP web request, GetResponse throws a WebException on an error status, and
            // that exception reaches TextService.Analyze instead of ParseResponse. A success body
            // is read completely before parsing.
            using (var response = request.GetResponse())
                using (Stream streamResponse = response.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(streamResponse))
                        ParseResponse(streamReader.ReadToEnd(), options);

        }

        /// <summary>
        /// The raw JSON is appended before deserializing, so it is kept even when parsing fails.
        /// Parse or mapping failures are traced and reported in Result.Error.
        /// </summary>
        private void ParseResponse(string jsonResponse, IOptions options)
        {
            try
            {
                Result.RawResult += jsonResponse + Environment.NewLine;

                JsonConvert
                    .DeserializeObject<ResponseDocument>(jsonResponse)
                    .PutResult(_engineResult, options);
            }
            catch (Exception e)
            {
                // The full exception text goes to the trace, while Error receives only the
                // message.
                System.Diagnostics.Trace.TraceError(Cognitive.Properties.UiPath_Cognitive.ErrorParsingResponse, e.ToString());
                AddError(string.Format(Cognitive.Properties.UiPath_Cognitive.ErrorParsingResponse, e.Message));
            }
        }

        #region utils

        /// <summary>
        /// Sentiment and OpenIE parts stay null unless their flag was requested, so consumers must
        /// null-check them. A null sentences or tokens list throws here, and ParseResponse reports
        /// that exception.
        /// </summary>
        private static List<StanfordCoreNlpSentence> AddSentencesToStanfordCoreNlpSentenceList(List<Sentence> sentences, IOptions options)
        {
            var stanfordSentences = new List<StanfordCoreNlpSentence>(sentences.Capacity);
            // Sentences are converted in reply order, one output sentence per input sentence.
            foreach (var sentence in sentences)
            {
                StanfordCoreNlpSentiment stanfordSentenceSentiment = null;
                // Sentiment parts are built only when requested. The distribution is copied into a
                // new list rather than shared with the deserialized sentence.
                if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.Sentiment))
                {
                    stanfordSentenceSentiment = new StanfordCoreNlpSentiment(sentence.sentimentValue, sentence.sentiment, new List<double>(sentence.sentimentDistribution), sentence.sentimentTree);
                }

                // Every token is copied field by field whatever the flags, so fields from
                // annotators that were not requested keep their deserialized defaults when the
                // reply omits them.
                var tokens = new List<StanfordCoreNlpToken>(sentence.tokens.Capacity);
                foreach (var token in sentence.tokens)
                {
                    tokens.Add(new StanfordCoreNlpToken(token.index, token.word, token.originalText, token.lemma, token.characterOffsetBegin, token.characterOffsetEnd,
                        token.pos, token.ner, token.truecase, token.truecaseText, token.before, token.after));
                }

                List<Tuple<string, string, string>> openIeExtraction = null;
                if (options.AnalysisType.HasFlag(StanfordCoreNlpAnalysisTypes.OpenIE))
                {
                    openIeExtraction = new List<Tuple<string, string, string>>();
                    // When OpenIE was requested, a sentence without an "openie" array throws here
                    // and the whole reply is reported as an error instead of mapped.
                    foreach (var openie in sentence.openie)
                    {
                        // Each triple is stored as (subject, relation, object), and the span lists
                        // are not carried over.
                        openIeExtraction.Add(new Tuple<string, string, string>(openie.subject, openie.relation, openie.@object));
                    }
                }

                stanfordSentences.Add(new StanfordCoreNlpSentence(sentence.index, sentence.parse, stanfordSentenceSentiment, openIeExtraction, tokens));
            }

            return stanfordSentences;
        }

        #endregion

        #region JSON Response

        /// <summary>
        /// Dependency edge as the reply gives it. These classes have no JsonProperty attributes and
        /// bind by property name, so renaming a property changes which reply key fills it.
        /// </summary>
        internal class BasicDependency
        {
            public string dep { get; set; }
            public int governor { get; set; }
            public string governorGloss { get; set; }
            public int dependent { get; set; }
            public string dependentGloss { get; set; }
        }

        /// <summary>
        /// Same fields as BasicDependency, and each dependency list of a sentence has its own type.
        /// </summary>
        internal class EnhancedDependency
        {
            public string dep { get; set; }
            public int governor { get; set; }
            public string governorGloss { get; set; }
            public int dependent { get; set; }
            public string dependentGloss { get; set; }
        }

        internal class EnhancedPlusPlusDependency
        {
            public string dep { get; set; }
            public int governor { get; set; }
            public string governorGloss { get; set; }
            public int dependent { get; set; }
            public string dependentGloss { get; set; }
        }

        /// <summary>
        /// OpenIE triple. The @ prefix lets object, a C# keyword, be the property name, so it still
        /// binds to the reply's object key.
        /// </summary>
        internal class Openie
        {
            public string subject { get; set; }
            public List<int> subjectSpan { get; set; }
            public string relation { get; set; }
            public List<int> relationSpan { get; set; }
            public string @object { get; set; }
            public List<int> objectSpan { get; set; }
        }

        /// <summary>
        /// Entity mention with token and character offsets, deserialized along with each sentence.
        /// </summary>
        internal class Entitymention
        {
            public int docTokenBegin { get; set; }
            public int docTokenEnd { get; set; }
            public int tokenBegin { get; set; }
            public int tokenEnd { get; set; }
            public string text { get; set; }
            public int characterOffsetBegin { get; set; }
            public int characterOffsetEnd { get; set; }
            public string ner { get; set; }
        }

        /// <summary>
        /// Token fields mirror the reply keys one to one, and all of them are passed to
        /// StanfordCoreNlpToken.
        /// </summary>
        internal class Token
        {
            public int index { get; set; }
            public string word { get; set; }
            public string originalText { get; set; }
            public string lemma { get; set; }
            public int characterOffsetBegin { get; set; }
            public int characterOffsetEnd { get; set; }
            public string pos { get; set; }
            public string ner { get; set; }
            public string truecase { get; set; }
            public string truecaseText { get; set; }
            public string before { get; set; }
            public string after { get; set; }
        }

        /// <summary>
        /// sentimentDistribution and openie are read only when the Sentiment and OpenIE flags are
        /// set.
        /// </summary>
        internal class Sentence
        {
            public int index { get; set; }
            public string parse { get; set; }
            public List<BasicDependency> basicDependencies { get; set; }
            public List<EnhancedDependency> enhancedDependencies { get; set; }
            public List<EnhancedPlusPlusDependency> enhancedPlusPlusDependencies { get; set; }
            public string sentimentValue { get; set; }
            public string sentiment { get; set; }
            public List<double> sentimentDistribution { get; set; }
            public string sentimentTree { get; set; }
            public List<Openie> openie { get; set; }
            public List<Entitymention> entitymentions { get; set; }
            public List<Token> tokens { get; set; }
        }

        /// <summary>
        /// Root of the reply. PutResult replaces result.Sentences with the converted list.
        /// </summary>
        internal class ResponseDocument
        {
            public List<Sentence> sentences { get; set; }
            public void PutResult(StanfordCoreNlpResult result, IOptions options)
            {
                result.Sentences = AddSentencesToStanfordCoreNlpSentenceList(sentences, options);
            }
        }

        #endregion
    }
}
