/*
 * Checks the Google engine and GoogleTranslateService against the service at the shared fixture's
 * Url. Analyze sends the text with a key and the chosen flags. Each test then reads GoogleResult:
 * values for requested flags, null for the others, the service's own message for a missing key and
 * a parse message for a wrong path. For translation, it expects either the translated text or a
 * thrown Exception carrying the service message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Cognitive.Text.Analysis;
using UiPath.Cognitive.Text.Translate;
using Xunit;

namespace TextAnalysis.Tests
{
    [Collection(StandInCollection.Name)]
    public class GoogleTests
    {
        private readonly StandInFixture _standIn;

        public GoogleTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// path is appended to the Url, so a test can send the request to a route the service does
        /// not answer.
        /// </summary>
        private GoogleResult Analyze(string text, GoogleAnalysisTypes types, string key = "key", string path = "") =>
            (GoogleResult)Engine.Google.GetEngine().Analyze(text, new Options { AnalysisType = types, Key = key, BaseServiceUrl = _standIn.Url + path });

        [Fact]
        public void AnalysisGivesLanguageSentimentSentencesAndEntities()
        {
            var result = Analyze("Anna is happy in New York. Anna had good food and a bad day!",
                GoogleAnalysisTypes.Language | GoogleAnalysisTypes.Sentiment | GoogleAnalysisTypes.Sentences | GoogleAnalysisTypes.Entities);

            Assert.Null(result.Error);
            Assert.Equal("en", result.Language);
            // happy and good are positive and bad is negative, so the score is (2 - 1) / 3 and the
            // magnitude is 3.
            Assert.Equal(1.0 / 3, result.Polarity.Value, 6);
            Assert.Equal(3, result.Magnitude);
            Assert.Equal(new[] { "Anna is happy in New York.", "Anna had good food and a bad day!" }, result.Sentences);
            var entities = result.Entities.ToList();
            Assert.Equal(new[] { "Anna", "New York" }, entities.Select(entity => entity.Name));
            Assert.Equal(new[] { "Anna", "Anna" }, entities[0].Mentions);
            // Anna is two of the three entity occurrences (Anna, New York, Anna), giving 2/3.
            Assert.Equal(2.0 / 3, entities[0].Salience.Value, 6);
            Assert.Equal("OTHER", entities[1].TopicType);
            Assert.Equal(new Dictionary<string, string> { ["wikipedia_url"] = "https://en.wikipedia.org/wiki/New_York" }, entities[1].Metadata);
            // New York starts at offset 17, since "Anna is happy in " is 17 characters long.
            Assert.Contains("\"beginOffset\":17", result.RawResult);
        }

        [Fact]
        public void LanguageAloneLeavesSentimentUnset()
        {
            // Das, ist, und and nicht are German stop words, and no other list matches them, so de
            // wins.
            var result = Analyze("Das Haus ist gut und nicht schlecht.", GoogleAnalysisTypes.Language);

            Assert.Equal("de", result.Language);
            Assert.Null(result.Polarity);
            Assert.Null(result.Magnitude);
            Assert.Null(result.Entities);
        }

        [Fact]
        public void AMissingKeyGivesTheServiceError()
        {
            var result = Analyze("Some text.", GoogleAnalysisTypes.Language, key: null);

            Assert.Equal("The request is missing a valid API key.", result.Error);
            Assert.Null(result.Language);
        }

        [Fact]
        public void AReplyThatIsNoServiceReplyIsReportedInError()
        {
            var result = Analyze("Some text.", GoogleAnalysisTypes.Language, path: "/nowhere/");

            Assert.Equal("Could not parse the response of the service: ", result.Error);
        }

        [Fact]
        public async Task TranslateTranslatesOrThrowsTheServiceError()
        {
            // The initial capital of Hello carries over to Hola, while world stays lower case as
            // mundo.
            Assert.Equal("Hola mundo", await GoogleTranslateService.Translate("key", "Hello world", "en", "es", CancellationToken.None, _standIn.Url));

            var error = await Assert.ThrowsAsync<Exception>(() => GoogleTranslateService.Translate(null, "Hello world", "en", "es", CancellationToken.None, _standIn.Url));
            Assert.Equal("The request is missing a valid API key.", error.Message);
        }
    }
}
