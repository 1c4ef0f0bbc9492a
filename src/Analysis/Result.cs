namespace UiPath.Cognitive.Text.Analysis {
    /// <summary>
    /// Encapsulates the results of text analysis using Cognitive services
    /// </summary>
    public abstract class Result : IResult {

        /// <summary>
        /// Gets or sets the service error
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets the text language
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the raw result from the service
        /// </summary>
        public string RawResult { get; set; }

    }
}
