using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Properties = UiPath.Cognitive.Properties.UiPath_Cognitive;

namespace UiPath.Cognitive.Text.Analysis {

    /// <summary>
    /// Represents the results of the text analysis using Google
    /// </summary>
    public class GoogleResult : Result {
        /// <summary>
        /// Gets or sets the text polarity
        /// </summary>
        public double? Polarity { get; set; }

        /// <summary>
        /// Gets or sets the text magnitude
        /// </summary>
        public double? Magnitude { get; set; }

        /// <summary>
        /// Gets or sets the text entities
        /// </summary>
        public IEnumerable<GoogleTopic> Entities { get; set; }

        /// <summary>
        /// Gets or sets the string sentences
        /// </summary>
        public IEnumerable<string> Sentences { get; set; }
    }

    /// <summary>
    /// Represents a topic found by the analysis in Google
    /// </summary>
    public class GoogleTopic {
        /// <summary>
        /// Gets or sets the entity mentions (occurences) in the analyzed text
        /// </summary>
        public IEnumerable<string> Mentions { get; set; }

        /// <summary>
        /// Gets or sets the topic metadata
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IDictionary<string, string> Metadata { get; set; }

        /// <summary>
        /// Gets or sets the topic name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the topic salience
        /// </summary>
        public double? Salience { get; set; }

        /// <summary>
        /// Gets or sets the topic type
        /// </summary>
        public string TopicType { get; set; }
    }
}
