/*
 * Sends text to the IBM Watson Natural Language Understanding analyze endpoint and maps its JSON
 * reply into a result object that lasts as long as the service instance. Process turns the
 * analysis-type flags into a features list plus per-feature emotion and sentiment switches. It
 * builds a GET query, authenticates with username and password, and hands the reply body to
 * ParseResponse. ParseResponse deserializes the body into the nested JSON types, and
 * ResponseDocument.PutResult copies each requested feature, using the two static helpers for
 * entities and keywords. The Result override exposes that same result object to the base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using UiPath.Cognitive.Properties;
using Newtonsoft.Json;

namespace UiPath.Cognitive.Text.Analysis.Impl
{
    internal class IbmWatsonNluTextService : TextService
    {
        #region Service Parameters

        /// <summary>
        /// Query parameter names. The feature constants below are joined into the features
        /// parameter, while the dotted ones are sent as separate name=true parameters.
        /// </summary>
        private const string HttpParamFeatures = "features";
        private const string HttpParamText = "text";
        private const string HttpParamVersion = "version";

        /// <summary>
        /// Used when options.ServiceVersion is null or whitespace, and sent as the version query
        /// parameter.
        /// </summary>
        private const string ServiceVersion = "2017-02-27";

        private const string ServiceCategories = "categories";
        private const string ServiceConcepts = "concepts";
        private const string ServiceEntities = "entities";
        private const string ServiceEntitiesEmotion = "entities.emotion";
        private const string ServiceEntitiesSentiment = "entities.sentiment";
        private const string ServiceKeywords = "keywords";
        private const string ServiceKeywordsEmotion = "keywords.emotion";
        private const string ServiceKeywordsSentiment = "keywords.sentiment";
        private const string ServiceSentiment = "sentiment";

        /// <summary>
        /// Fallback when options.BaseServiceUrl is blank; any query part of the base address is
        /// replaced when the request is built.
        /// </summary>
        private const string analyzeEngineEndpoint = @"https://gateway.watsonplatform.net/natural-language-understanding/api/v1/analyze";

        #endregion

        /// <summary>
        /// One result object per service instance. RawResult is appended to and never reset, so
        /// repeated calls on one instance accumulate raw replies in it.
        /// </summary>
        private IBMWatsonNluResult _engineResult = new IBMWatsonNluResult();

        public IbmWatsonNluTextService()
        {
        }

        #region Private Methods
        /// <summary>
        /// Example: with the Entities and Sentiment flags set, the query carries
        /// features=entities,sentiment plus entities.emotion=true and entities.sentiment=true. With
        /// no flag set, features is sent as an empty value.
        /// </summary>
        protected override void Process(string text, IOptions options)
        {
            List<string> features = new List<string>();
            Dictionary<string, string> featureOptions = new Dictionary<string, string>();
            Dictionary<string, object> urlParameters = new Dictionary<string, object>();

            string baseAddress = options.BaseServiceUrl;
            string version = options.ServiceVersion;

            if (String.IsNullOrWhiteSpace(baseAddress))
            {
                baseAddress = analyzeEngineEndpoint;
            }

            if (String.IsNullOrWhiteSpace(version))
            {
                version = ServiceVersion;
            }

            if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Categories))
            {
                features.Add(ServiceCategories);
            }
            if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Concepts))
            {
                features.Add(ServiceConcepts);
            }
            // Entities and Keywords also switch on per-item emotion and sentiment. The entity and
            // keyword mappers later read that sentiment without a null check.
            if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Entities))
            {
                features.Add(ServiceEntities);
                featureOptions.Add(ServiceEntitiesEmotion, "true");
                featureOptions.Add(ServiceEntitiesSentiment, "true");
            }
            if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Keywords))
            {
                features.Add(ServiceKeywords);
                featureOptions.Add(ServiceKeywordsEmotion, "true");
                featureOptions.Add(ServiceKeywordsSentiment, "true");
            }
            if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Sentiment))
            {
                features.Add(ServiceSentiment);
            }

            urlParameters.Add(HttpParamVersion, version);
            // Only the text is URL-encoded. Version, features and option values go into the query
            // as they are, so they must already be query-safe.
            urlParameters.Add(HttpParamText, WebUtility.UrlEncode(text));
            urlParameters.Add(HttpParamFeatures, string.Join(",", features));

            // Each pair becomes key=value and pairs are joined with &. Option pairs are appended
            // only when at least one exists, so no trailing & is produced.
            string urlParametersString = String.Join("&", urlParameters.Select(kvp => String.Format("{0}={1}", kvp.Key, kvp.Value)));

            if (featureOptions.Count > 0)
            {
                urlParametersString = urlParametersString + "&" + String.Join("&", featureOptions.Select(kvp => String.Format("{0}={1}", kvp.Key, kvp.Value)));
            }

            var builder = new UriBuilder(baseAddress);
            // Assigning Query replaces any query already present in baseAddress, and UriBuilder
            // supplies the leading question mark.
            builder.Query = urlParametersString;

            WebRequest request = WebRequest.Create(builder.Uri);
            // The username and password travel as request credentials rather than in the query
            // string.
            request.Credentials = new NetworkCredential(options.Username, options.Password);
            // A failing HTTP status makes GetResponse throw a WebException. Nothing here catches
            // it, so ParseResponse is not reached and the result is not touched by this call.
            using (WebResponse response = request.GetResponse())
            {
                using (Stream receiveStream = response.GetResponseStream())
                {
                    using (StreamReader readStream = new StreamReader(receiveStream))
                    {
                        // The whole body is read into one string before parsing, decoded as UTF-8
                        // unless a byte-order mark says otherwise.
                        var responsestring = readStream.ReadToEnd();
                        ParseResponse(responsestring, options);
                    }
                }
            }

        }

        /// <summary>
        /// Appends the reply to RawResult before parsing, so the raw text is kept even when it
        /// cannot be read. Any failure while parsing or mapping is traced and reported in
        /// Result.Error, leaving the result partly filled.
        /// </summary>
        void ParseResponse(string jsonResponse, IOptions options)
        {
            try
            {
                Result.RawResult += jsonResponse + System.Environment.NewLine;
                ResponseDocument document = JsonConvert.DeserializeObject<ResponseDocument>(jsonResponse);

                // Language is set before PutResult, so it is kept even when a requested feature
                // fails to map.
                Result.Language = document.language;
                // PutResult writes into _engineResult directly, which is the same object the
                // Result property returns.
                document.PutResult(_engineResult, options);
            }
            catch (Exception ex)
            {
                Trace.TraceError(UiPath_Cognitive.ErrorParsingResponse, ex.ToString());
                AddError(string.Format(UiPath_Cognitive.ErrorParsingResponse, ex.Message));
            }
        }

        /// <summary>
        /// Declared as the base Result type but backed by the NLU-specific result, which is what
        /// PutResult fills.
        /// </summary>
        protected override Result Result
        {
            get { return _engineResult; }
        }

        #endregion

        #region Parsing Helper Methods
        /// <summary>
        /// The nested types mirror the reply's JSON. Property names match its keys, including
        /// underscored ones such as text_units, so renaming them breaks deserialization.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Usage
        {
            public int text_units { get; set; }
            public int text_characters { get; set; }
            public int features { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Document
        {
            public double score { get; set; }
            public string label { get; set; }
        }
        /// <summary>
        /// Wraps the document-level sentiment, which arrives under the document key.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Sentiment
        {
            public Document document { get; set; }
        }
        /// <summary>
        /// Per-entity or per-keyword sentiment, which the two mapping helpers dereference without a
        /// check.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class TargetedSentiment
        {
            public double score { get; set; }
            public string label { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Emotion
        {
            public double sadness { get; set; }
            public double joy { get; set; }
            public double fear { get; set; }
            public double disgust { get; set; }
            public double anger { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Keyword
        {
            public string text { get; set; }
            public TargetedSentiment sentiment { get; set; }
            public double relevance { get; set; }
            public Emotion emotion { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Disambiguation
        {
            public List<string> subtype { get; set; }
            public string name { get; set; }
            public string dbpedia_resource { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Entity
        {
            public string type { get; set; }
            public string text { get; set; }
            public TargetedSentiment sentiment { get; set; }
            public double relevance { get; set; }
            public Emotion emotion { get; set; }
            public Disambiguation disambiguation { get; set; }
            public int count { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Concept
        {
            public string text { get; set; }
            public double relevance { get; set; }
            public string dbpedia_resource { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Category
        {
            public double score { get; set; }
            public string label { get; set; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class ResponseDocument
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public Usage usage { get; set; }
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public Sentiment sentiment { get; set; }
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public string language { get; set; }
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public List<Keyword> keywords { get; set; }
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public List<Entity> entities { get; set; }
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public List<Concept> concepts { get; set; }
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public List<Category> categories { get; set; }

            /// <summary>
            /// Copies each requested feature into the result. A requested feature missing from the
            /// JSON leaves its list or sentiment null here, and that throws inside the caller's
            /// catch, which reports it.
            /// </summary>
            public void PutResult(IBMWatsonNluResult result, IOptions options)
            {
                if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Categories))
                {
                    // Categories map as label to score, and concepts as text to relevance. A null
                    // list makes Select throw ArgumentNullException straight away.
                    result.Categories = categories.Select(categ => new KeyValuePair<string, double>(categ.label, categ.score));
                }

                if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Concepts))
                {
                    result.Concepts = concepts.Select(con => new KeyValuePair<string, double>(con.text, con.relevance));
                }

                if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Entities))
                {
                    result.Entities = AddEntitiesToIbmEntitiesList(entities);
                }
                if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Keywords))
                {
                    result.Keywords = AddKeywordsToIbmKeywordsList(keywords);
                }
                if (options.AnalysisType.HasFlag(IbmWatsonNluAnalysisTypes.Sentiment))
                {
                    // Stored as score then label, the reverse of the category pairs. For example,
                    // a document score of 0.6 labelled positive becomes (0.6, "positive").
                    result.Sentiment = new KeyValuePair<double, string>(sentiment.document.score, sentiment.document.label);
                }
            }
        }
        /// <summary>
        /// Converts entities in reply order into a list presized from the source list's Capacity,
        /// which is at least its Count. Emotion and disambiguation are optional and become null
        /// when absent, but sentiment is read unconditionally. An entity without sentiment
        /// therefore throws, and ParseResponse reports it with no entities assigned.
        /// </summary>
        private static List<IBMEntity> AddEntitiesToIbmEntitiesList(List<Entity> entities)
        {
            List<IBMEntity> ibmEntitiesList = new List<IBMEntity>(entities.Capacity);
            foreach (var ent in entities)
            {
                IBMEmotions emotions = ent.emotion != null ? new IBMEmotions(ent.emotion.sadness, ent.emotion.joy, ent.emotion.fear, ent.emotion.disgust, ent.emotion.anger) : null;
                IBMDisambiguation disambiguation = ent.disambiguation != null ? new IBMDisambiguation(ent.disambiguation.subtype, ent.disambiguation.name) : null;

                ibmEntitiesList.Add(new IBMEntity(ent.type, ent.text, ent.sentiment.score, ent.sentiment.label, ent.relevance, emotions, disambiguation, ent.count));
            }

            return ibmEntitiesList;
        }
        /// <summary>
        /// Follows the same pattern as the entity helper: emotion may be null but sentiment must be
        /// present. The IBMKeyword constructor takes emotions before relevance and sentiment, in a
        /// different order from IBMEntity.
        /// </summary>
        private static List<IBMKeyword> AddKeywordsToIbmKeywordsList(List<Keyword> keywords)
        {
            List<IBMKeyword> ibmKeywordsList = new List<IBMKeyword>(keywords.Capacity);
            foreach (var kw in keywords)
            {
                IBMEmotions emotions = kw.emotion != null ? new IBMEmotions(kw.emotion.sadness, kw.emotion.joy, kw.emotion.fear, kw.emotion.disgust, kw.emotion.anger) : null;

                ibmKeywordsList.Add(new IBMKeyword(kw.text, emotions, kw.relevance, kw.sentiment.score, kw.sentiment.label));
            }

            return ibmKeywordsList;
        }

        #endregion
    }
}
