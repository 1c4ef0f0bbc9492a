using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using UiPath.Cognitive.Properties;

namespace UiPath.Cognitive.Text.Analysis {
    /// <summary>
    /// Returns the CoreNLP results in a structured form
    /// </summary>
    public class StanfordCoreNlpSentiment {
        /// <summary>
        /// Gets or sets sentiment value
        /// </summary>
        public string SentimentValue { get; set; }

        /// <summary>
        /// Gets or sets sentiment
        /// </summary>
        public string Sentiment { get; set; }

        /// <summary>
        /// The sentiment probabilities for every class
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<double> SentimentDistribution { get; set; }

        /// <summary>
        /// The sentiment parsed tree
        /// </summary>
        public string SentimentTree { get; set; }

        /// <summary>
        /// main Sentiment constructor
        /// </summary>
        /// <param name="sentiment"></param>
        public StanfordCoreNlpSentiment(StanfordCoreNlpSentiment sentiment) {
            // Shallow copy: the distribution list is shared with the source, and a null source
            // throws NullReferenceException.
            SentimentValue = sentiment.SentimentValue;
            Sentiment = sentiment.Sentiment;
            SentimentDistribution = sentiment.SentimentDistribution;
            SentimentTree = sentiment.SentimentTree;
        }

        /// <summary>
        /// Constructor receiving all parameters
        /// </summary>
        /// <param name="sentimentValue"></param>
        /// <param name="sentiment"></param>
        /// <param name="sentimentDistribution"></param>
        /// <param name="sentimentTree"></param>
        public StanfordCoreNlpSentiment(string sentimentValue, string sentiment, List<double> sentimentDistribution, string sentimentTree) {
            // Stores the list reference as given, without copying it.
            SentimentValue = sentimentValue;
            Sentiment = sentiment;
            SentimentDistribution = sentimentDistribution;
            SentimentTree = sentimentTree;
        }
    }

    /// <summary>
    /// Represents one token in a sentence outputed by the text analyzer
    /// </summary>
    public class StanfordCoreNlpToken {
        /// <summary>
        /// Gets or sets the CoreNLP token index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the token text
        /// </summary>
        public string Word { get; set; }

        /// <summary>
        /// Gets or sets the token original text
        /// </summary>
        public string OriginalText { get; set; }

        /// <summary>
        /// Gets or sets the token lemma
        /// </summary>
        public string Lemma { get; set; }

        /// <summary>
        /// Gets or sets the token character offset start
        /// </summary>
        public int CharacterOffsetBegin { get; set; }

        /// <summary>
        /// Gets or sets the token character offset end
        /// </summary>
        public int CharacterOffsetEnd { get; set; }

        /// <summary>
        /// Gets or sets the token part of speech
        /// </summary>
        public string POS { get; set; }

        /// <summary>
        /// Gets or sets the token named entities
        /// </summary>
        public string NER { get; set; }

        /// <summary>
        /// Gets or sets the token true cases
        /// </summary>
        public string TrueCase { get; set; }

        /// <summary>
        /// Gets or sets the token true case text
        /// </summary>
        public string TrueCaseText { get; set; }

        /// <summary>
        /// Gets or sets the token before
        /// </summary>
        public string Before { get; set; }

        /// <summary>
        /// Gets or sets the token after
        /// </summary>
        public string After { get; set; }

        /// <summary>
        /// Field-by-field copy of a token made only of value and string members, so the new token
        /// holds no references to mutable state of the source.
        /// </summary>
        public StanfordCoreNlpToken (StanfordCoreNlpToken token) {
            Index = token.Index;
            Word = token.Word;
            OriginalText = token.OriginalText;
            Lemma = token.Lemma;
            CharacterOffsetBegin = token.CharacterOffsetBegin;
            CharacterOffsetEnd = token.CharacterOffsetEnd;
            POS = token.POS;
            NER = token.NER;
            TrueCase = token.TrueCase;
            TrueCaseText = token.TrueCaseText;
            Before = token.Before;
            After = token.After;
        }

        /// <summary>
        /// Constructor receiving all parameters
        /// </summary>
        /// <param name="index"></param>
        /// <param name="word"></param>
        /// <param name="originalText"></param>
        /// <param name="lemma"></param>
        /// <param name="characterOffsetBegin"></param>
        /// <param name="characterOffsetEnd"></param>
        /// <param name="pos"></param>
        /// <param name="ner"></param>
        /// <param name="trueCase"></param>
        /// <param name="trueCaseText"></param>
        /// <param name="before"></param>
        /// <param name="after"></param>
        public StanfordCoreNlpToken(int index, string word, string originalText, string lemma, int characterOffsetBegin,
            int characterOffsetEnd, string pos, string ner, string trueCase, string trueCaseText, string before, string after) {
            Index = index;
            Word = word;
            OriginalText = originalText;
            Lemma = lemma;
            CharacterOffsetBegin = characterOffsetBegin;
            CharacterOffsetEnd = characterOffsetEnd;
            POS = pos;
            NER = ner;
            TrueCase = trueCase;
            TrueCaseText = trueCaseText;
            Before = before;
            After = after;
        }
    }

    /// <summary>
    /// Encapsulates one sentence in the text
    /// </summary>
    public class StanfordCoreNlpSentence {
        /// <summary>
        /// Gets or sets the sentence index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the sentence parsing
        /// </summary>
        public string Parse { get; set; }

        /// <summary>
        /// Gets or sets the sentence sentiment object
        /// </summary>
        public StanfordCoreNlpSentiment Sentiment { get; set; }

        /// <summary>
        /// Gets or sets the list of open IE in this sentence
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<Tuple<string, string, string>> OpenIE { get; set; }

        /// <summary>
        /// Gets or sets the list of tokens
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<StanfordCoreNlpToken> Tokens { get; set; }

        /// <summary>
        /// Contructor from another sentence
        /// </summary>
        /// <param name="sentence"></param>
        public StanfordCoreNlpSentence(StanfordCoreNlpSentence sentence) {
            // Shallow copy: sentiment, Open IE list and tokens are shared with the source
            // sentence.
            Index = sentence.Index;
            Parse = sentence.Parse;
            Sentiment = sentence.Sentiment;
            OpenIE = sentence.OpenIE;
            Tokens = sentence.Tokens;
        }

        /// <summary>
        /// Constructor with all parameters
        /// </summary>
        /// <param name="index"></param>
        /// <param name="parse"></param>
        /// <param name="sentiment"></param>
        /// <param name="openIE"></param>
        /// <param name="tokens"></param>
        public StanfordCoreNlpSentence(int index, string parse, StanfordCoreNlpSentiment sentiment, List<Tuple<string, string, string>> openIE, List<StanfordCoreNlpToken> tokens) {
            Index = index;
            Parse = parse;
            Sentiment = sentiment;
            OpenIE = openIE;
            Tokens = tokens;
        }

        /// <summary>
        /// Returns the named entities of the sentence as a sequence of (token, NE) tuples.
        /// </summary>
        public List<Tuple<string, string>> GetNamedEntities() {
            // One tuple per token in token order; a null Tokens list throws. A token with no tag
            // gives a null second item.
            var namedEntities = new List<Tuple<string, string>>();
            foreach (StanfordCoreNlpToken token in Tokens) {
                namedEntities.Add(new Tuple<string, string>(token.Word, token.NER));
            }
            return namedEntities;
        }

        /// <summary>
        /// Returns the words and their lemmas as a sequence of (word, lemma) tuples
        /// </summary>
        public List<Tuple<string, string>> GetWordLemmas() {
            // Pairs follow token order, with one entry per token, duplicates included.
            var lemmas = new List<Tuple<string, string>>();
            foreach (StanfordCoreNlpToken token in Tokens) {
                lemmas.Add(new Tuple<string, string>(token.Word, token.Lemma));
            }
            return lemmas;
        }

        /// <summary>
        /// Return the parts of the speech of the words as a sequence of (word, pos) tuples
        /// </summary>
        public List<Tuple<string, string>> GetPartsOfSpeech() {
            // Pairs follow token order; a null Tokens list throws.
            var partsOfSpeech = new List<Tuple<string, string>>();
            foreach (StanfordCoreNlpToken token in Tokens) {
                partsOfSpeech.Add(new Tuple<string, string>(token.Word, token.POS));
            }
            return partsOfSpeech;
        }

        /// <summary>
        /// Returns the sentence sentiment in a tuple, where the first item is the sentiment and the second is the sentiment value
        /// </summary>
        public Tuple<string, string> GetSentenceSentiment() {
            // Throws InvalidOperationException rather than returning null when no sentiment was
            // set.
            StanfordCoreNlpSentiment sentimentObject = Sentiment ?? throw new InvalidOperationException(UiPath_Cognitive.SentimentNullException);
            // Item1 is the sentiment label and Item2 the sentiment value.
            return new Tuple<string, string>(sentimentObject.Sentiment, sentimentObject.SentimentValue);
        }
    }

    /// <summary>
    /// Represents the result from CoreNLP processing
    /// </summary>
    public class StanfordCoreNlpResult : Result {

        /// <summary>
        /// Gets or sets the sentences in the text
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public List<StanfordCoreNlpSentence> Sentences { get; set; }
    }
}
