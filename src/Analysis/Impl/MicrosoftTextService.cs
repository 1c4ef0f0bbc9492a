/*
 * Runs Microsoft text analytics on one text by posting the same single-document JSON body to up to
 * three routes: language detection, sentiment and key phrases, each only when its flag is set.
 * Process serializes the request once, opens one HttpClient for all calls, and passes each reply
 * body to ParseResponse. ParseResponse deserializes the body into Response of the matching
 * document type. Each document type's PutResult writes its own field of the shared
 * MicrosoftResult, so the three calls fill different parts without overwriting one another. Raw
 * bodies are appended to RawResult in call order, and service or parsing errors are appended to
 * Error.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace UiPath.Cognitive.Text.Analysis.Impl
{
    internal class MicrosoftTextService : TextService
    {
        #region Route Constants

        /// <summary>
        /// Route names are appended directly to the base service URL by string concatenation, so
        /// that URL has to end with a slash. For example, a base ending in v2.0/ plus sentiment
        /// gives a path ending in v2.0/sentiment.
        /// </summary>
        private const string LanguagesService = "languages";
        private const string KeyPhrasesService = "keyPhrases";
        private const string SentimentService = "sentiment";

        private const string HttpHeaderType = "application/json";
        /// <summary>
        /// Header that carries options.Key on every call made by the client in Process.
        /// </summary>
        private const string HttpKeyParam = "Ocp-Apim-Subscription-Key";
        /// <summary>
        /// Used only when options.BaseServiceUrl is null, empty or whitespace.
        /// </summary>
        private const string defaultServiceUrl = "https://westus.api.cognitive.microsoft.com/text/analytics/v2.0/";

        #endregion

        /// <summary>
        /// One result per service instance. Each Process call writes into it, so RawResult keeps
        /// growing across calls on the same instance.
        /// </summary>
        private MicrosoftResult _engineResult = new MicrosoftResult();

        protected override Result Result => _engineResult;

        #region Request objects

        private class InputDocument
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("text")]
            public string Text { get; set; }

            /// <summary>
            /// Every request holds exactly one document with this id, which is why ParseResponse
            /// reads only the first returned document.
            /// </summary>
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("id")]
            public string Id { get; set; } = "1";
        }

        private class Request
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("documents")]
            public List<InputDocument> Documents { get; set; }
        }

        #endregion

        #region Response

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private class Language
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("iso6391Name")]
            public string Iso6391Name { get; set; }

            [JsonProperty("score")]
            public double Score { get; set; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private class LanguageDocument : ResponseDocument
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("detectedLanguages")]
            public List<Language> DetectedLanguages { get; set; }

            /// <summary>
            /// Maps each detected language to a name/score pair. The projection is lazy, so
            /// DetectedLanguages is read again on every enumeration.
            /// </summary>
            public override void PutResult(MicrosoftResult result)
            {
                result.Languages = DetectedLanguages.Select(lang => new KeyValuePair<string, double>(lang.Name, lang.Score));
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private class SentimentDocument : ResponseDocument
        {
            [JsonProperty("score")]
            public double Score { get; set; }

            [JsonProperty("id")]
            public string Id { get; set; }

            public override void PutResult(MicrosoftResult result)
            {
                result.Sentiment = Score;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private class KeyPhrasesDocument : ResponseDocument
        {
            [JsonProperty("keyPhrases")]
            public List<string> KeyPhrases { get; set; }

            [JsonProperty("id")]
            public string Id { get; set; }

            public override void PutResult(MicrosoftResult result)
            {
                result.KeyPhrases = KeyPhrases;
            }
        }

        /// <summary>
        /// Base for the three reply document types. PutResult lets ParseResponse write any of them
        /// without knowing which endpoint answered.
        /// </summary>
        private abstract class ResponseDocument
        {
            public abstract void PutResult(MicrosoftResult result);
        }

        /// <summary>
        /// Service errors are kept as plain objects and reach Error through their string form in
        /// AddErrors.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        private class Response<T> where T : ResponseDocument
        {
            [JsonProperty("documents")]
            public List<T> Documents { get; set; }

            [JsonProperty("errors")]
            public List<object> Errors { get; set; }
        }

        #endregion

        protected override void Process(string text, IOptions options)
        {
            var requestObject = new Request()
            {
                Documents = new List<InputDocument>()
                {
                    new InputDocument { Text = text }
                }
            };

            // Serialized once and reused for every endpoint below, since all three take the same
            // body.
            byte[] byteData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestObject));

            var serviceUrl = options.BaseServiceUrl;

            // A null, empty or whitespace base URL falls back to the built-in default route root.
            if (string.IsNullOrWhiteSpace(serviceUrl))
            {
                serviceUrl = defaultServiceUrl;
            }

            // One client serves all calls and is disposed after the last reply has been read.
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(serviceUrl);
                // The key and Accept headers are set on the client, so every call below carries
                // them.
                client.DefaultRequestHeaders.Add(HttpKeyParam, options.Key);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(HttpHeaderType));

                if (options.AnalysisType.HasFlag(MicrosoftAnalysisTypes.Language))
                {
                    ParseResponse<LanguageDocument>(CallEndpoint(client, serviceUrl + LanguagesService, byteData, options.CancelToken));

                    // Picks the highest-scoring language, and ties go to the first one listed. For
                    // example, English 0.9 and French 0.9 give English. Nothing is set when the
                    // reply held no languages.
                    if (_engineResult.Languages != null && _engineResult.Languages.Count() > 0)
                    {
                        var maxScore = _engineResult.Languages.Max(lang => lang.Value);
                        Result.Language = _engineResult.Languages.First(lang => lang.Value == maxScore).Key;
                    }
                }

                // Sentiment and key phrases run after language detection, each with its own call
                // and parse. A parsing failure in one is caught inside ParseResponse, so the
                // remaining calls still run.
                if (options.AnalysisType.HasFlag(MicrosoftAnalysisTypes.Sentiment))
                {
                    ParseResponse<SentimentDocument>(CallEndpoint(client, serviceUrl + SentimentService, byteData, options.CancelToken));
                }

                if (options.AnalysisType.HasFlag(MicrosoftAnalysisTypes.KeyPhrases))
                {
                    ParseResponse<KeyPhrasesDocument>(CallEndpoint(client, serviceUrl + KeyPhrasesService, byteData, options.CancelToken));
                }
            }
        }

        /// <summary>
        /// Returns the body whatever the HTTP status, so an error reply still reaches ParseResponse
        /// and is read for its errors list. .Result blocks until both the post and the read finish,
        /// and the token is passed only to the post.
        /// </summary>
        private static string CallEndpoint(HttpClient client, string uri, byte[] byteData, CancellationToken cancelToken)
        {
            using (var content = new ByteArrayContent(byteData))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue(HttpHeaderType);

                using (var response = client.PostAsync(uri, content, cancelToken).Result)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
        }

        /// <summary>
        /// The raw JSON is appended before parsing, so it is kept even if parsing fails. Errors
        /// reported by the service go to Result.Error, and so do exceptions here (such as an empty
        /// documents list making FirstOrDefault return null), which are also traced.
        /// </summary>
        private void ParseResponse<T>(string jsonResponse) where T : ResponseDocument
        {
            try
            {
                Result.RawResult += jsonResponse + Environment.NewLine;

                var response = JsonConvert.DeserializeObject<Response<T>>(jsonResponse);

                // Service errors are recorded before the document is mapped, so they stay in Error
                // even if mapping then throws.
                AddErrors(response.Errors);
                response.Documents.FirstOrDefault().PutResult(_engineResult);
            }
            catch (Exception ex)
            {
                // The full exception text goes to the trace, while Error receives only the
                // message.
                System.Diagnostics.Trace.TraceError(Cognitive.Properties.UiPath_Cognitive.ErrorParsingResponse, ex.ToString());
                AddError(string.Format(Cognitive.Properties.UiPath_Cognitive.ErrorParsingResponse, ex.Message));
            }
        }
    }
}
