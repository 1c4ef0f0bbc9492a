/*
 * Sends text to an IBM Watson combined-data text endpoint as a form-encoded POST authenticated by
 * an API key, and records the reply. Process maps the analysis-type flags to a comma-separated
 * extract list, falling back to keywords when none is set. It then blocks on the HTTP call and
 * passes the body to ParseResponse. ParseResponse appends the raw text to the result, deserializes
 * it into the nested JSON types, and copies status information and language. The result object is
 * created once per instance and exposed to the base class through the Result override.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net;
using System.Linq;
using UiPath.Cognitive.Properties;
using System.Diagnostics;
using Newtonsoft.Json;

namespace UiPath.Cognitive.Text.Analysis.Impl
{
    internal class IbmWatsonTextService : TextService
    {
        #region Service Parameters

        /// <summary>
        /// Used when options.BaseServiceUrl is null or whitespace.
        /// </summary>
        private const string defaultServiceUrl = @"https://gateway-a.watsonplatform.net/calls/text/TextGetCombinedData";
        private const string ServiceAuthors = "authors";
        private const string ServiceConcepts = "concepts";
        private const string ServiceDates = "dates";
        private const string ServiceDocEmotion = "doc-emotion";
        private const string ServiceEntities = "entities";
        private const string ServiceFeeds = "feeds";
        private const string ServiceKeywords = "keywords";
        private const string ServicePubDate = "pub-date";
        private const string ServiceRelations = "relations";
        private const string ServiceDocSentiment = "doc-sentiment";
        private const string ServiceTaxonomy = "taxonomy";
        private const string ServiceTitle = "title";
        private const string ServicePageImage = "page-image";
        private const string ServiceImageKw = "image-kw";

        /// <summary>
        /// Form field names and the fixed output mode. The API key travels in the form body as
        /// apikey, not in the URL.
        /// </summary>
        private const string HttpParamExtract = "extract";
        private const string HttpParamText = "text";
        private const string HttpParamKey = "apikey";
        private const string HttpParamOutputMode = "outputMode";
        private const string HttpParamValueOutputMode = "json";

        #endregion

        /// <summary>
        /// One result object per instance. RawResult is appended to across calls and never reset.
        /// </summary>
        private IbmWatsonResult _engineResult = new IbmWatsonResult();

        public IbmWatsonTextService()
        {
        }

        #region Private Methods
        /// <summary>
        /// Example: Sentiment and Entities set give extract=doc-sentiment,doc-emotion,entities. No
        /// recognized flag gives extract=keywords, so every request names at least one feature.
        /// </summary>
        protected override void Process(string text, IOptions options)
        {
            List<string> features = new List<string>();

            string baseAddress = options.BaseServiceUrl;
            if (String.IsNullOrWhiteSpace(baseAddress))
            {
                baseAddress = defaultServiceUrl;
            }

            // Sentiment also pulls in document emotion, so the two are always requested together.
            if (options.AnalysisType.HasFlag(IbmWatsonAnalysisTypes.Sentiment))
            {
                features.Add(ServiceDocSentiment);
                features.Add(ServiceDocEmotion);
            }

            if (options.AnalysisType.HasFlag(IbmWatsonAnalysisTypes.Entities))
            {
                features.Add(ServiceEntities);
            }

            if (options.AnalysisType.HasFlag(IbmWatsonAnalysisTypes.Keywords))
            {
                features.Add(ServiceKeywords);
            }

            // Count cannot be negative, so this is exactly the empty-list case.
            if (features.Count <= 0)
            {
                features.Add(ServiceKeywords);
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(HttpParamOutputMode, HttpParamValueOutputMode);
            // The text is added unencoded because FormUrlEncodedContent encodes every name and
            // value when it builds the body.
            parameters.Add(HttpParamText, text);
            parameters.Add(HttpParamExtract, string.Join(",", features));
            parameters.Add(HttpParamKey, options.Key);

            using (HttpClient httpClient = new HttpClient())
            {
                // PostAsync receives the same absolute URL, so the base address does not change
                // the request target.
                httpClient.BaseAddress = new Uri(baseAddress);
                using (var content = new FormUrlEncodedContent(parameters))
                {
                    // Reading .Result blocks until the call finishes, and failures surface wrapped
                    // in AggregateException. A non-success status does not throw, so the body of
                    // an error reply is parsed like any other.
                    using (HttpResponseMessage response = httpClient.PostAsync(baseAddress, content).Result)
                    {
                        ParseResponse(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
        }

        /// <summary>
        /// Only status information and language are taken from the reply, and the other fields are
        /// deserialized but not copied into the result. Parse errors are traced and reported in
        /// Result.Error after the raw text has been stored.
        /// </summary>
        void ParseResponse(string jsonResponse)
        {
            try
            {
                Result.RawResult += jsonResponse + System.Environment.NewLine;
                ResponseDocument document = JsonConvert.DeserializeObject<ResponseDocument>(jsonResponse);

                // statusInfo is handed to AddError on every successful parse, whatever status
                // says. How a null or empty value is handled depends on AddError.
                AddError(document.statusInfo);
                this.Result.Language = document.language;
            }
            catch (Exception ex)
            {
                Trace.TraceError(UiPath_Cognitive.ErrorParsingResponse, ex.ToString());
                AddError(string.Format(UiPath_Cognitive.ErrorParsingResponse, ex.Message));
            }
        }

        /// <summary>
        /// Declared as the base Result type but backed by the IbmWatsonResult created for this
        /// instance.
        /// </summary>
        protected override Result Result
        {
            get { return _engineResult; }
        }

        #endregion

        #region Parsing Helper Methods

        /// <summary>
        /// The nested types mirror the reply's JSON keys. Numeric-looking values such as scores,
        /// relevance and counts are declared as strings, so they are kept as text.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class PublicationDate
        {
            public string date { get; set; }
            public string confident { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class ImageKeyword
        {
            public string text { get; set; }
            public string score { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Authors
        {
            public string confident { get; set; }
            public List<string> names { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class DocSentiment
        {
            public string type { get; set; }
            public string score { get; set; }
            public string mixed { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Feed
        {
            public string feed { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Entity
        {
            public string type { get; set; }
            public string relevance { get; set; }
            public string count { get; set; }
            public string text { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class SubjectKeyword
        {
            public string text { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Subject
        {
            public string text { get; set; }
            public List<SubjectKeyword> keywords { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Verb
        {
            public string text { get; set; }
            public string tense { get; set; }
        }
        /// <summary>
        /// Inside this class, the names Action and Object refer to these nested types rather than
        /// System.Action and System.Object. The lowercase object keyword still means System.Object,
        /// as in the List&lt;object&gt; properties below.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Action
        {
            public string text { get; set; }
            public string lemmatized { get; set; }
            public Verb verb { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class ObjectEntity
        {
            public string type { get; set; }
            public string text { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class ObjectKeyword
        {
            public string text { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Object
        {
            public string text { get; set; }
            public List<ObjectEntity> entities { get; set; }
            public List<ObjectKeyword> keywords { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Location
        {
            public string text { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Relation
        {
            public string sentence { get; set; }
            public Subject subject { get; set; }
            public Action action { get; set; }
            /// <summary>
            /// The @ escape lets the property be named object, so it binds to the JSON key object.
            /// </summary>
            public Object @object { get; set; }
            public Location location { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Taxonomy
        {
            public string label { get; set; }
            public string score { get; set; }
            public string confident { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Keyword
        {
            public string relevance { get; set; }
            public string text { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class DocEmotions
        {
            public string anger { get; set; }
            public string disgust { get; set; }
            public string fear { get; set; }
            public string joy { get; set; }
            public string sadness { get; set; }
        }
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class ResponseDocument
        {
            public string status { get; set; }
            public string statusInfo { get; set; }
            public string usage { get; set; }
            public string url { get; set; }
            public string totalTransactions { get; set; }
            public string language { get; set; }
            public string title { get; set; }
            public PublicationDate publicationDate { get; set; }
            public string image { get; set; }
            public List<ImageKeyword> imageKeywords { get; set; }
            public Authors authors { get; set; }
            public DocSentiment docSentiment { get; set; }
            public List<Feed> feeds { get; set; }
            /// <summary>
            /// concepts and dates deserialize to untyped items, which Json.NET fills with its JSON
            /// token objects.
            /// </summary>
            public List<object> concepts { get; set; }
            public List<Entity> entities { get; set; }
            public List<Relation> relations { get; set; }
            public List<Taxonomy> taxonomy { get; set; }
            public List<Keyword> keywords { get; set; }
            public List<object> dates { get; set; }
            public DocEmotions docEmotions { get; set; }
        }
        #endregion
    }
}
