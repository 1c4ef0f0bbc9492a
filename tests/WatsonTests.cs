/*
 * Exercises two IBM Watson engines against the services started by StandInFixture: the
 * combined-data call, which is driven by an API key, and Natural Language Understanding, which is
 * driven by a username and password. Each engine has one helper that builds Options with the
 * fixture URL and casts the result to that engine's result type. The tests check the parsed
 * fields, the raw reply, and how failed calls show up in Error.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Cognitive.Text.Analysis;
using Xunit;

namespace TextAnalysis.Tests
{
    [Collection(StandInCollection.Name)]
    public class WatsonTests
    {
        private const string AllNluTypes = "Categories, Concepts, Entities, Keywords, Sentiment";

        private readonly StandInFixture _standIn;

        public WatsonTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Requests language, sentiment, keywords and entities in one call;
        /// WatsonReportsTheStatusError passes a null key to get a status error back in Error.
        /// </summary>
        private IbmWatsonResult AnalyzeWatson(string text, string key) =>
            (IbmWatsonResult)Engine.IbmWatson.GetEngine().Analyze(text, new Options
            {
                AnalysisType = IbmWatsonAnalysisTypes.Language | IbmWatsonAnalysisTypes.Sentiment | IbmWatsonAnalysisTypes.Keywords | IbmWatsonAnalysisTypes.Entities,
                Key = key,
                BaseServiceUrl = _standIn.Url + "/calls/text/TextGetCombinedData"
            });

        /// <summary>
        /// The same two-sentence text is analysed every time, so the expected categories, concepts,
        /// entities and keywords below depend on it; only the feature flags and the username vary.
        /// </summary>
        private IBMWatsonNluResult AnalyzeNlu(IbmWatsonNluAnalysisTypes types, string username = "user") =>
            (IBMWatsonNluResult)Engine.IbmWatsonNlu.GetEngine().Analyze("Anna is happy in Berlin. The museums of Berlin are great and awful!", new Options
            {
                AnalysisType = types,
                Username = username,
                Password = "password",
                BaseServiceUrl = _standIn.Url + "/natural-language-understanding/api/v1/analyze"
            });

        [Fact]
        public void WatsonGivesTheLanguageOfTheTextAsSent()
        {
            var result = AnalyzeWatson("Zoë est à Paris et la ville est belle.", "key");

            Assert.Null(result.Error);
            Assert.Equal("french", result.Language);
            // The raw reply must keep the non-ASCII name as literal characters, because an escape
            // sequence would not match this string.
            Assert.Contains("\"text\":\"Zoë\"", result.RawResult);
        }

        [Fact]
        public void WatsonReportsTheStatusError()
        {
            var result = AnalyzeWatson("Zoë est à Paris.", null);

            Assert.Equal("invalid-api-key", result.Error);
            Assert.Null(result.Language);
        }

        [Fact]
        public void NluGivesEveryFeature()
        {
            var result = AnalyzeNlu(IbmWatsonNluAnalysisTypes.Categories | IbmWatsonNluAnalysisTypes.Concepts | IbmWatsonNluAnalysisTypes.Entities
                | IbmWatsonNluAnalysisTypes.Keywords | IbmWatsonNluAnalysisTypes.Sentiment);

            Assert.Null(result.Error);
            Assert.Equal("en", result.Language);
            // The last argument is a precision of six decimal places, because values such as 1/3
            // are not exact in floating point.
            Assert.Equal(1.0 / 3, result.Sentiment.Key, 6);
            Assert.Equal("positive", result.Sentiment.Value);
            Assert.Equal(new[] { "/Anna", "/Berlin", "/museums" }, result.Categories.Select(category => category.Key));
            Assert.Equal(new[] { 0.5, 1, 0.5 }, result.Categories.Select(category => category.Value));
            Assert.Equal(new[] { "Anna", "Berlin" }, result.Concepts.Select(concept => concept.Key));
            Assert.Equal(2.0 / 3, result.Concepts.Last().Value, 6);

            var berlin = result.Entities.Last();
            // Comparing tuples checks the type, text and count of the last entity in a single
            // assertion.
            Assert.Equal(("Entity", "Berlin", 2), (berlin.EntityType, berlin.Text, berlin.Count.Value));
            Assert.Equal(new KeyValuePair<double, string>(1, "positive"), berlin.Sentiment);
            Assert.Equal(1, berlin.Emotions.Joy);
            Assert.Equal("Berlin", berlin.Disambiguation.Name);
            Assert.Empty(berlin.Disambiguation.EntitySubtype);

            var museums = result.Keywords.Last();
            Assert.Equal(("museums", 0.5), (museums.Text, museums.Relevance));
            Assert.Equal(new KeyValuePair<double, string>(0, "neutral"), museums.Sentiment);
            Assert.Equal((0.5, 0.5), (museums.Emotions.Joy, museums.Emotions.Sadness));
        }

        [Fact]
        public void NluReportsAFailedCallInError()
        {
            // A null username gives a 401 from the service, and asking for no features gives a
            // 400. Both failures arrive as text in Error, because an exception would fail the
            // test.
            Assert.Contains("(401)", AnalyzeNlu(IbmWatsonNluAnalysisTypes.Sentiment, username: null).Error);
            Assert.Contains("(400)", AnalyzeNlu(IbmWatsonNluAnalysisTypes.None).Error);
        }
    }
}
