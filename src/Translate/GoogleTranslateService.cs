/*
 * Translates text through the Google Translation REST endpoint. It posts a Request built from the
 * caller's text and languages through GoogleRestService and joins the returned translated segments
 * into one string. Any failure surfaces as an exception whose message is the service's error
 * message or, when no error was parsed, the raw response body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Cognitive.Text.Common;
using Properties = UiPath.Cognitive.Properties.UiPath_Cognitive;
using UiPath.Cognitive.Text;
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming
namespace UiPath.Cognitive.Text.Translate {
    public static class GoogleTranslateService {
        /// <summary>
        /// Default value of Request.Format, so every request sends format "text".
        /// </summary>
        private const string RequestFormat = "text";

        public static async Task<string> Translate(string key, string text, string sourceLanguage, string targetLanguage, CancellationToken cancellationToken, string baseServiceUrl = null)            {
            try {
                var request = new Request {
                    Q = text,
                    Source = sourceLanguage,
                    Target = targetLanguage,
                };
                // A non-blank baseServiceUrl redirects the call; null or blank keeps the address
                // from the Translate member's attribute.
                var result = await GoogleRestService.GetService(GoogleServiceType.Translate, key, baseServiceUrl).Execute<Request, Response>(request, cancellationToken);
                // Success means a parsed data object is present, because Execute does not look at
                // the HTTP status.
                if (result.Response != null && result.Response.Data != null) {
                    return ComputeTranslation(result.Response.Data.Translations);
                }
                // Uses the parsed error message first. If the body held no error envelope, the
                // whole body becomes the message, and that body may be empty.
                throw new Exception(result.Error != null ? result.Error.Message : result.FullResponse);
            }
            catch (Exception e) {
                throw e;
            }
        }

        /// <summary>
        /// Concatenates segments in list order with no separator. For example, ["Hola", " mundo"]
        /// gives "Hola mundo", and an empty list gives an empty string.
        /// </summary>
        internal static string ComputeTranslation(IList<Translation> translations) {
            var result = new StringBuilder();
            foreach (var translation in translations) {
                result.Append(translation.TranslatedText);
            }
            return result.ToString();
        }

        /// <summary>
        /// Execute serializes this with the lowercase names q, source, target and format that the
        /// JsonProperty attributes set.
        /// </summary>
        internal class Request {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("q")]
            public string Q { get; set; }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("source")]
            public string Source { get; set; }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("target")]
            public string Target { get; set; }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            [JsonProperty("format")]
            public string Format { get; set; } = RequestFormat;
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Translation {
            [JsonProperty("translatedText")]
            public string TranslatedText { get; set; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Data {
            [JsonProperty("translations")]
            public List<Translation> Translations { get; set; }
        }

        /// <summary>
        /// Mirrors the success body {"data": {"translations": [{"translatedText": ...}]}}; only
        /// translatedText is read from each entry.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
        internal class Response {
            [JsonProperty("data")]
            public Data Data { get; set; }
        }
    }
}
