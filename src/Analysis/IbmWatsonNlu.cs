using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Properties = UiPath.Cognitive.Properties.UiPath_Cognitive;

namespace UiPath.Cognitive.Text.Analysis {
    /// <summary>
    /// Represents the text emotions analysis
    /// </summary>
    public class IBMEmotions {
        /// <summary>
        /// Gets or sets the sadness score
        /// </summary>
        public double Sadness { get; set; }

        /// <summary>
        /// Gets or sets the joy score
        /// </summary>
        public double Joy { get; set; }

        /// <summary>
        /// Gets or sets the fear score
        /// </summary>
        public double Fear { get; set; }

        /// <summary>
        /// Gets or sets the disgust score
        /// </summary>
        public double Disgust { get; set; }

        /// <summary>
        /// Gets or sets the anger score
        /// </summary>
        public double Anger { get; set; }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="sadness"></param>
        /// <param name="joy"></param>
        /// <param name="fear"></param>
        /// <param name="disgust"></param>
        /// <param name="anger"></param>
        public IBMEmotions(double sadness, double joy, double fear, double disgust, double anger) {
            // Plain value holder; the keyword and entity constructors copy these five scores into
            // a new instance.
            Sadness = sadness;
            Joy = joy;
            Fear = fear;
            Disgust = disgust;
            Anger = anger;
        }
    }

    /// <summary>
    /// Represents a Keyword detected in the text
    /// </summary>
    public class IBMKeyword {
        /// <summary>
        /// Gets or sets the keyword text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the keyword emotions
        /// </summary>
        public IBMEmotions Emotions { get; set; }

        /// <summary>
        /// Gets or sets the keyword relevance
        /// </summary>
        public double Relevance { get; set; }

        /// <summary>
        /// Gets or sets the keyword's sentiment
        /// </summary>
        public KeyValuePair<double, string>? Sentiment { get; set; }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="text"></param>
        /// <param name="emotions"></param>
        /// <param name="relevance"></param>
        /// <param name="sentimentScore"></param>
        /// <param name="sentimentLabel"></param>
        public IBMKeyword(string text, IBMEmotions emotions, double relevance, double sentimentScore, string sentimentLabel) {
            Text = text;
            // Copies the emotions instead of sharing them, so later changes to the argument do not
            // reach this keyword.
            if (emotions != null)
                Emotions = new IBMEmotions(emotions.Sadness, emotions.Joy, emotions.Fear, emotions.Disgust, emotions.Anger);
            else
                Emotions = null;
            Relevance = relevance;
            // A null label means no sentiment, and the score is then dropped even when it is
            // nonzero.
            if (sentimentLabel != null)
                Sentiment = new KeyValuePair<double, string>(sentimentScore, sentimentLabel);
            else
                Sentiment = null;
        }
    }

    /// <summary>
    /// Encapsulates the entity disambiguation
    /// </summary>
    public class IBMDisambiguation {

        /// <summary>
        /// Gets or sets the entity subtypes
        /// </summary>
        public IEnumerable<string> EntitySubtype { get; set; }

        /// <summary>
        /// Gets or sets the entity name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="entitySubtype"></param>
        /// <param name="name"></param>
        public IBMDisambiguation(List<string> entitySubtype, string name) {
            // Copies the subtype list; a null list stays null instead of becoming empty.
            if (entitySubtype != null)
                EntitySubtype = new List<string>(entitySubtype);
            else
                EntitySubtype = null;
            Name = name;
        }
    }

    /// <summary>
    /// Encapsulates the entity detected by the IBM text analysis
    /// </summary>
    public class IBMEntity {
        /// <summary>
        /// Gets or sets the entity type
        /// </summary>
        public string EntityType { get; set; }   

        /// <summary>
        /// Gets or sets the text found
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the entity sentiment
        /// </summary>
        public KeyValuePair<double, string>? Sentiment { get; set; }

        /// <summary>
        /// Gets or sets the entity relevance
        /// </summary>
        public double Relevance { get; set; }

        /// <summary>
        /// Gets or sets the entity emotions
        /// </summary>
        public IBMEmotions Emotions { get; set; }

        /// <summary>
        /// Gets or sets the entity disambiguation
        /// </summary>
        public IBMDisambiguation Disambiguation { get; set; }

        /// <summary>
        /// Gets or sets the entity count
        /// </summary>
        public int? Count { get; set; }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="text"></param>
        /// <param name="sentimentScore"></param>
        /// <param name="sentimentLabel"></param>
        /// <param name="relevance"></param>
        /// <param name="emotions"></param>
        /// <param name="disambiguation"></param>
        /// <param name="count"></param>
        public IBMEntity(string entityType, string text, double sentimentScore, string sentimentLabel, double relevance, IBMEmotions emotions, IBMDisambiguation disambiguation, int count) {
            EntityType = entityType;
            Text = text;
            // As with keywords, sentiment exists only when a label is given.
            if (sentimentLabel != null)
                Sentiment = new KeyValuePair<double, string>(sentimentScore, sentimentLabel);
            else
                Sentiment = null;
            Relevance = relevance;
            // Copied, not shared, so the entity owns its own emotions object.
            if (emotions != null) {
                Emotions = new IBMEmotions(emotions.Sadness, emotions.Joy, emotions.Fear, emotions.Disgust, emotions.Anger);
            } else
                Emotions = null;
            if (disambiguation != null) {
                // Any sequence of subtypes is copied into a list; null stays null.
                Disambiguation = new IBMDisambiguation(disambiguation.EntitySubtype?.ToList(), disambiguation.Name);
            } else
                Disambiguation = null;

            // The constructor always sets a value, so Count is never null when the entity is built
            // here, though the setter can still clear it.
            Count = count;
        }
    }

    /// <summary>
    /// Represents results from the IBM Watson NLU service text analyzer
    /// </summary>
    public class IBMWatsonNluResult : Result {

        /// <summary>
        /// Gets or sets the text categories
        /// </summary>
        public IEnumerable<KeyValuePair<string, double>> Categories { get; set; }

        /// <summary>
        /// Gets or sets the text concepts
        /// </summary>
        public IEnumerable<KeyValuePair<string, double>> Concepts { get; set; }

        /// <summary>
        /// Gets or sets the entities
        /// </summary>
        public IEnumerable<IBMEntity> Entities { get; set; }

        /// <summary>
        /// Gets or sets the keywords
        /// </summary>
        public IEnumerable<IBMKeyword> Keywords { get; set; }

        /// <summary>
        /// Gets or sets the text sentiment
        /// </summary>
        public KeyValuePair<double, string> Sentiment { get; set; }
    }
}
