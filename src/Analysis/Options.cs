using System.Threading;

namespace UiPath.Cognitive.Text.Analysis {

    /// <summary>
    /// Represents the options of a text analysis request
    /// </summary>
    public class Options : IOptions {

        /// <summary>
        /// Gets or sets analysis type
        /// </summary>
        public System.Enum AnalysisType { get; set; }

        /// <summary>
        /// Gets or sets authentication key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets baseServiceUrl key
        /// </summary>
        public string BaseServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets User name
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets text language
        /// </summary>
        public string TextLanguage { get; set; }

        /// <summary>
        /// Gets or sets service version
        /// </summary>
        public string ServiceVersion { get; set; }

        /// <summary>
        /// Gets or sets the cancellation token
        /// </summary>
        public CancellationToken CancelToken { get; set; } = CancellationToken.None;
    }
}
