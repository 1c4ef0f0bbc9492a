/*
 * Sends JSON POST requests to Google REST endpoints and returns the raw reply body together with
 * typed success and error views of it. GetService builds an instance whose base and service
 * addresses come from a GoogleRestServiceAttribute on the GoogleServiceType member, and a
 * non-blank base URL passed in replaces the attribute's base address. Execute then posts the
 * serialized request with the API key in the query string. It parses the reply twice, once as the
 * Google error envelope and once as the expected response type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Cognitive.Properties;

namespace UiPath.Cognitive.Text.Common {
    /// <summary>
    /// Placed on GoogleServiceType members. BaseAddress is the host root and ServiceAddress is the
    /// path that Execute resolves against it; the inherited description is not read by
    /// GoogleRestService.
    /// </summary>
    sealed class GoogleRestServiceAttribute : DescriptionAttribute {
        public GoogleRestServiceAttribute(string description, string baseAddress, string serviceAddress) : base(description) {
            BaseAddress = baseAddress;
            ServiceAddress = serviceAddress;
        }

        public string BaseAddress { get; set; }
        public string ServiceAddress { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    class Link {

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    class Detail {

        [JsonProperty("@type")]
        public string type { get; set; }

        [JsonProperty("links")]
        public List<Link> Links { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    class Error {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("details")]
        public List<Detail> Details { get; set; }
    }

    /// <summary>
    /// Top-level shape of a Google error body, {"error": {...}}. On a success body the "error"
    /// property is absent, so Error stays null.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    class RootError {
        [JsonProperty("error")]
        public Error Error { get; set; }
    }

    /// <summary>
    /// Outcome of one Execute call. FullResponse is the body text as received, while Response and
    /// Error are each null when their parse failed or found nothing. Both can be non-null if a body
    /// fits both shapes.
    /// </summary>
    class Result<T> where T : class {
        public T Response { get; set; }
        public string FullResponse { get; set; }
        public Error Error { get; set; }
    }

    class GoogleRestService {
        private const string HttpKeyParam = "key";
        private const string HttpHeaderType = "application/json";

        private string _baseAddress = string.Empty;
        private string _serviceAddress = string.Empty;
        private string _apiKey = string.Empty;

        /// <summary>
        /// Private, so instances come only from GetService, which sets all three addresses.
        /// </summary>
        private GoogleRestService() {
        }

        internal static GoogleRestService GetService(GoogleServiceType service, string apiKey, string baseServiceUrl = null) {
            // A null, empty or whitespace override falls back to the attribute's base address.
            string baseAddress = string.IsNullOrWhiteSpace(baseServiceUrl) ? GetBaseAddress(service) : baseServiceUrl;
            return new GoogleRestService {
                _baseAddress = baseAddress,
                _serviceAddress = GetServiceAddress(service),
                _apiKey = apiKey
            };
        }

        /// <summary>
        /// Finds the enum member's field by its name and returns the attribute's BaseAddress, or an
        /// empty string when the member has no such attribute.
        /// </summary>
        internal static string GetBaseAddress(GoogleServiceType service) {
            GoogleRestServiceAttribute[] attributes =
                (GoogleRestServiceAttribute[])service.GetType().GetField(
                    service.ToString()).GetCustomAttributes(
                        typeof(GoogleRestServiceAttribute), false);

            if (attributes == null || attributes.Length == 0) {
                return string.Empty;
            }
            return attributes[0].BaseAddress;
        }

        /// <summary>
        /// Same lookup as GetBaseAddress, but returns the path part instead.
        /// </summary>
        internal static string GetServiceAddress(GoogleServiceType service) {
            GoogleRestServiceAttribute[] attributes =
                (GoogleRestServiceAttribute[])service.GetType().GetField(
                    service.ToString()).GetCustomAttributes(
                        typeof(GoogleRestServiceAttribute), false);

            if (attributes == null || attributes.Length == 0) {
                return string.Empty;
            }
            return attributes[0].ServiceAddress;
        }

        internal async Task<Result<Resp>> Execute<Req, Resp>(Req request, CancellationToken cancelToken) where Resp : class {
            var result = new Result<Resp>();
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            // The key is URL-encoded so that characters such as & or = in it cannot split the
            // query string.
            string serviceKeyParam = $"?{HttpKeyParam}={WebUtility.UrlEncode(_apiKey)}";

            using (var client = new HttpClient()) {
                client.BaseAddress = new Uri(_baseAddress);

                using (var content = new ByteArrayContent(data)) {
                    content.Headers.ContentType = new MediaTypeHeaderValue(HttpHeaderType);
                    var address = new Uri(client.BaseAddress, _serviceAddress + serviceKeyParam);

                    using (var httpResponse = await client.PostAsync(address, content, cancelToken)) {
                        // The HTTP status code is not checked; callers judge success only from
                        // what the body parses into.
                        result.FullResponse = await httpResponse.Content.ReadAsStringAsync();

                        try {
                            // A body that is not JSON throws here; the exception is only traced,
                            // and Error stays null.
                            result.Error = JsonConvert.DeserializeObject<RootError>(result.FullResponse).Error;
                        }
                        catch (Exception e) {
                            Trace.TraceInformation(UiPath_Cognitive.ErrorParsingErrorResponse, e.ToString());
                        }

                        try {
                            // A parse failure is traced and leaves Response null, so callers are
                            // left with FullResponse and no typed data.
                            result.Response = JsonConvert.DeserializeObject<Resp>(result.FullResponse);
                        }
                        catch (Exception e) {
                            Trace.TraceError(UiPath_Cognitive.ErrorParsingResponse, e.ToString());
                        }
                    }
                }
            }
            return result;
        }
    }
}
