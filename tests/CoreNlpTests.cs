/*
 * Checks the Stanford CoreNLP engine against the service at the shared fixture's Url, using a
 * default two-sentence English text. The first test requests every listed analysis type together.
 * It checks token offsets, lemmas, tags, true case, entity labels, sentiment and OpenIE triples
 * per sentence, and how '+' and '%' are tokenised. The second test requests lemmas only and
 * expects sentiment and OpenIE to stay null, and asking for the sentence sentiment to throw.
 */
using System;
using System.Linq;
using UiPath.Cognitive.Text.Analysis;
using Xunit;

namespace TextAnalysis.Tests
{
    [Collection(StandInCollection.Name)]
    public class CoreNlpTests
    {
        private readonly StandInFixture _standIn;

        public CoreNlpTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// BaseServiceUrl gets a trailing "/" here. The default text has two sentences, so the
        /// tests can index Sentences[0] and [1].
        /// </summary>
        private StanfordCoreNlpResult Analyze(StanfordCoreNlpAnalysisTypes types, string text = "Anna visited the museums of Berlin in 2019. The trip was great!") =>
            (StanfordCoreNlpResult)Engine.StanfordCoreNlp.GetEngine().Analyze(text, new Options
            {
                AnalysisType = types,
                TextLanguage = "en",
                BaseServiceUrl = _standIn.Url + "/"
            });

        [Fact]
        public void AnalysisAnnotatesEachSentence()
        {
            var result = Analyze(StanfordCoreNlpAnalysisTypes.TrueCase | StanfordCoreNlpAnalysisTypes.WordLemmas | StanfordCoreNlpAnalysisTypes.OpenIE
                | StanfordCoreNlpAnalysisTypes.PartsOfSpeech | StanfordCoreNlpAnalysisTypes.NamedEntities | StanfordCoreNlpAnalysisTypes.Sentiment);

            Assert.Null(result.Error);
            var first = result.Sentences[0];
            var second = result.Sentences[1];
            // Tokens[5] is Berlin (Anna, visited, the, museums, of, Berlin). Its Index is 1-based,
            // so 6, and "Anna visited the museums of " is 28 characters long, so it spans 28 to
            // 34.
            var berlin = first.Tokens[5];
            Assert.Equal((6, "Berlin", 28, 34, " ", " "), (berlin.Index, berlin.OriginalText, berlin.CharacterOffsetBegin, berlin.CharacterOffsetEnd, berlin.Before, berlin.After));
            Assert.Equal(("berlin", "NNP", "MISC", "INIT_UPPER", "Berlin"), (berlin.Lemma, berlin.POS, berlin.NER, berlin.TrueCase, berlin.TrueCaseText));
            Assert.Equal(("LOWER", "the"), (first.Tokens[2].TrueCase, first.Tokens[2].TrueCaseText));
            Assert.Equal(("INIT_UPPER", "The"), (second.Tokens[0].TrueCase, second.Tokens[0].TrueCaseText));

            Assert.Equal(Tuple.Create("museums", "museum"), first.GetWordLemmas()[3]);
            Assert.Equal(Tuple.Create("2019", "CD"), first.GetPartsOfSpeech()[7]);
            Assert.Equal(Tuple.Create(".", "."), first.GetPartsOfSpeech()[8]);
            // One label per token of the first sentence: Anna and Berlin are MISC, 2019 is NUMBER
            // and the rest O.
            Assert.Equal(new[] { "MISC", "O", "O", "O", "O", "MISC", "O", "NUMBER", "O" }, first.GetNamedEntities().Select(pair => pair.Item2));

            // The pair is (label, class number): Neutral is class 2 and Very positive is class 4.
            Assert.Equal(Tuple.Create("Neutral", "2"), first.GetSentenceSentiment());
            Assert.Equal(Tuple.Create("Very positive", "4"), second.GetSentenceSentiment());
            Assert.Equal(new double[] { 0, 0, 0, 0, 1 }, second.Sentiment.SentimentDistribution);
            Assert.Equal("(4 The trip was great !)", second.Sentiment.SentimentTree);
            Assert.Equal(Tuple.Create("Anna", "visited", "the museums of Berlin in 2019"), first.OpenIE.Single());
            Assert.Equal(Tuple.Create("The", "trip", "was great"), second.OpenIE.Single());

            // These tokens show the text reached the service as written: '+' did not become a
            // space, and "%25" was not decoded to '%'.
            var plusAndPercent = Analyze(StanfordCoreNlpAnalysisTypes.None, "C++ is 10%25 faster.").Sentences.Single();
            Assert.Equal(new[] { "C", "+", "+", "is", "10", "%", "25", "faster", "." }, plusAndPercent.Tokens.Select(token => token.OriginalText));
        }

        [Fact]
        public void WithoutSentimentTheSentenceSentimentThrowsTheResourceText()
        {
            var sentence = Analyze(StanfordCoreNlpAnalysisTypes.WordLemmas).Sentences[1];

            Assert.Null(sentence.Sentiment);
            Assert.Null(sentence.OpenIE);
            var error = Assert.Throws<InvalidOperationException>(() => sentence.GetSentenceSentiment());
            // The message must match exactly, so changing the resource text breaks this test.
            Assert.Equal("The sentence has no sentiment; request the Sentiment analysis to get it.", error.Message);
        }
    }
}
