using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Properties = UiPath.Cognitive.Properties.UiPath_Cognitive;

namespace UiPath.Cognitive.Text.Analysis {
    /// <summary>
    /// Represents the results of the text analysis using Microsoft text analytics
    /// </summary>
    public class MicrosoftResult : Result {

        /// <summary>
        /// Gets or sets the text sentiment
        /// </summary>
        public double? Sentiment { get; set; }

        /// <summary>
        /// Gets or sets text languages
        /// </summary>
        public IEnumerable<KeyValuePair<string, double>> Languages { get; set; }

        /// <summary>
        /// Gets or sets the text key phrases
        /// </summary>
        public IEnumerable<string> KeyPhrases { get; set; }
    }
}
