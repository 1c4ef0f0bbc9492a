/*
 * Turns one text into a single call to a Google natural-language REST endpoint and maps its JSON
 * reply into a GoogleResult. Process reads the requested analysis flags and builds a Request whose
 * feature switches mirror them. It sends the Request through the service object from
 * GoogleRestService, then copies sentiment, entities, sentences and language out of the typed
 * Response. The nested Request classes shape the outgoing JSON and the Response classes shape the
 * incoming one, both through Json.NET property names. Errors reported by the service, and replies
 * that hold neither data nor an error, are appended through the inherited AddError, and the base
 * class then returns this same result object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Cognitive.Text.Common;

namespace UiPath.Cognitive.Text.Analysis.Impl
{
    internal class GoogleTextService : TextService
    {
        /// <summary>
        /// Created once per service instance, so every Process call on the same instance writes
        /// into this one object, and fields that a later call does not touch keep their earlier
        /// values.
        /// </summary>
        private GoogleResult _engineResult = new GoogleResult();

        protected override Result Result => _engineResult;
        /// <summary>
        /// Sent as the document type of every request, as the default value of
        /// RequestDocument.Type.
        /// </summary>
        private const string RequestType = "PLAIN_TEXT";

        /// <summary>
        /// Blocks on the asynchronous call, so any exception it raises leaves this method wrapped
        /// in an AggregateException and is recorded by TextService.Analyze.
        /// </summary>
        protected override void Process(string text, IOptions options)
        {
            var sentimentEnabled = options.AnalysisType.HasFlag(GoogleAnalysisTypes.Sentiment);
            var entityTopicsEnabled = options.AnalysisType.HasFlag(GoogleAnalysisTypes.Entities);
            var sentencesEnabled = options.AnalysisType.HasFlag(GoogleAnalysisTypes.Sentences);

            // Sentiment extraction is also switched on when the analysis type is exactly Language.
            // For example, Language alone sends extractDocumentSentiment true with extractEntities
            // and extractSyntax false, while Language combined with Entities sends it false unless
            // Sentiment is also set.
            var requestContent = new Request
            {
                Document = new RequestDocument
                {
                    Content = text
                },
                Features = new RequestFeatures
                {
                    ExtractDocumentSentiment = options.AnalysisType.Equals(GoogleAnalysisTypes.Language) || sentimentEnabled,
                    ExtractEntities = entityTopicsEnabled,
                    ExtractSyntax = sentencesEnabled
                }
            };

            // The service object is chosen by service type and built from the caller's key and
            // base URL, and GoogleRestService decides which endpoint it targets.
            var serviceObject = GoogleRestService.GetService(GoogleServiceType.LanguageProcessing, options.Key, options.BaseServiceUrl); 
            // The caller's cancellation token is handed to Execute, and .Result holds this thread
            // until the call completes.
            var response = serviceObject.Execute<Request, Response>(requestContent, options.CancelToken).Result;

            // Stored before any checks, so the raw body is available even when the reply carries
            // an error or cannot be mapped.
            Result.RawResult = response.FullResponse;

            // A service error does not stop processing: if Response is also set, its parts are
            // still mapped below.
            if (response.Error != null)
            {
                AddError(response.Error.Message);
            }

            if (response.Response != null)
            {
                // Needs both the flag and the field, so a sentiment part returned without being
                // asked for is ignored. Score is stored as Polarity.
                if (sentimentEnabled && response.Response.DocumentSentiment != null)
                {
                    _engineResult.Polarity = response.Response.DocumentSentiment.Score;
                    _engineResult.Magnitude = response.Response.DocumentSentiment.Magnitude;
                }

                if (entityTopicsEnabled && response.Response.Entities != null)
                {
                    // Select is lazy, so this mapping runs each time a consumer enumerates
                    // Entities rather than here. Metadata keeps only non-null values: a mid with
                    // no wikipedia_url gives a one-entry dictionary, and a missing metadata object
                    // gives null.
                    _engineResult.Entities = response.Response.Entities.Select(entity => new GoogleTopic()
                    {
                        Mentions = entity.Mentions.Select(mention => mention.Text.Content),
                        Metadata = entity.Metadata == null ? null : new Dictionary<string, string>
                        {
                            ["mid"] = entity.Metadata.Mid,
                            ["wikipedia_url"] = entity.Metadata.Wikipedia_url
                        }.Where(value => value.Value != null).ToDictionary(value => value.Key, value => value.Value),
                        Name = entity.Name,
                        Salience = entity.Salience,
                        TopicType = entity.Type
                    });
                }

                // Keeps only each sentence's text content, and per-sentence sentiment is not
                // mapped. Like Entities, this projection is lazy.
                if (sentencesEnabled && response.Response.Sentences != null)
                {
                    _engineResult.Sentences = response.Response.Sentences.Select(sentence => sentence.Text.Content);
                }

                // Set from any parsed reply, whatever flags were asked for.
                Result.Language = response.Response.Language;
            }
            else if (response.Error == null)
            {
                // A body that is neither a reply nor a service error is reported as it came.
                AddError(string.Format(Cognitive.Properties.UiPath_Cognitive.ErrorParsingResponse, response.FullResponse));
            }
        }

        #region Request

        /// <summary>
        /// Serialized as the request's document object. Type defaults to RequestType, so Process
        /// sets only Content.
        /// </summary>
        internal class RequestDocument
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("content")]
            public string Content { get; set; }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("type")]
            public string Type { get; set; } = RequestType;
        }

        /// <summary>
        /// Each feature switch is filled from the analysis flags in Process.
        /// </summary>
        internal class RequestFeatures
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("extractDocumentSentiment")]
            public bool ExtractDocumentSentiment { get; set; }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("extractEntities")]
            public bool ExtractEntities { get; set; }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("extractSyntax")]
            public bool ExtractSyntax { get; set; }
        }

        /// <summary>
        /// Top-level body passed to Execute, pairing the document with its feature switches.
        /// </summary>
        internal class Request
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("document")]
            public RequestDocument Document { get; set; }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("features")]
            public RequestFeatures Features { get; set; }
        }

        #endregion

        #region Response

        /// <summary>
        /// Text fragment of the reply, holding both sentence and mention content.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Text
        {
            [JsonProperty("content")]
            public string Content { get; set; }

            [JsonProperty("beginOffset")]
            public int BeginOffset { get; set; }
        }

        /// <summary>
        /// Per-sentence sentiment with the same two numbers as DocumentSentiment.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Sentiment
        {
            [JsonProperty("magnitude")]
            public double Magnitude { get; set; }

            [JsonProperty("score")]
            public double Score { get; set; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Sentence
        {
            [JsonProperty("text")]
            public Text Text { get; set; }

            [JsonProperty("sentiment")]
            public Sentiment Sentiment { get; set; }
        }

        /// <summary>
        /// Its two fields fill the per-entity metadata dictionary under the keys mid and
        /// wikipedia_url.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        public class Metadata
        {
            [JsonProperty("mid")]
            public string Mid { get; set; }

            [JsonProperty("wikipedia_url")]
            public string Wikipedia_url { get; set; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Mention
        {
            [JsonProperty("text")]
            public Text Text { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }
        }

        /// <summary>
        /// One entity of the reply. Type becomes TopicType, Salience is copied as it is, and each
        /// mention contributes its text content.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Entity
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("metadata")]
            public Metadata Metadata { get; set; }

            [JsonProperty("salience")]
            public double Salience { get; set; }

            [JsonProperty("mentions")]
            public List<Mention> Mentions { get; set; }
        }

        /// <summary>
        /// Whole-document sentiment. When sentiment was requested, Score is copied to Polarity and
        /// Magnitude to Magnitude.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class DocumentSentiment
        {
            [JsonProperty("magnitude")]
            public double Magnitude { get; set; }

            [JsonProperty("score")]
            public double Score { get; set; }
        }

        /// <summary>
        /// Typed body of a reply. Any field absent from the JSON stays null, and Process then skips
        /// its mapping.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Response
        {
            [JsonProperty("sentences")]
            public List<Sentence> Sentences { get; set; }

            [JsonProperty("entities")]
            public List<Entity> Entities { get; set; }

            [JsonProperty("documentSentiment")]
            public DocumentSentiment DocumentSentiment { get; set; }

            [JsonProperty("language")]
            public string Language { get; set; }
        }

        #endregion
    }
}
