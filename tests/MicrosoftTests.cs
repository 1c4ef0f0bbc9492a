/*
 * Runs the Microsoft text analysis engine against the services that StandInFixture hosts
 * in-process. One Analyze helper requests language, sentiment and key phrases together, and the
 * tests check the parsed fields, the raw replies and the error text for a normal reply, an empty
 * text and an unparsable reply.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Cognitive.Text.Analysis;
using Xunit;

namespace TextAnalysis.Tests
{
    /// <summary>
    /// Joining this collection makes xUnit pass the one shared, already started StandInFixture to
    /// the constructor.
    /// </summary>
    [Collection(StandInCollection.Name)]
    public class MicrosoftTests
    {
        private readonly StandInFixture _standIn;

        public MicrosoftTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// BaseServiceUrl points at the fixture's URL, so every call goes to the local server; key
        /// defaults to "key", and a null key is how the last test gets a reply the engine cannot
        /// parse.
        /// </summary>
        private MicrosoftResult Analyze(string text, string key = "key") =>
            (MicrosoftResult)Engine.Microsoft.GetEngine().Analyze(text, new Options
            {
                AnalysisType = MicrosoftAnalysisTypes.Language | MicrosoftAnalysisTypes.Sentiment | MicrosoftAnalysisTypes.KeyPhrases,
                Key = key,
                BaseServiceUrl = _standIn.Url + "/text/analytics/v2.0/"
            });

        [Fact]
        public void AnalysisGivesLanguagesSentimentAndKeyPhrases()
        {
            var result = Analyze("The good cat is in the bad house, el perro es feliz.");

            Assert.Empty(result.Error);
            Assert.Equal("English", result.Language);
            Assert.Equal(new[] { new KeyValuePair<string, double>("English", 4.0 / 6), new KeyValuePair<string, double>("Spanish", 2.0 / 6) }, result.Languages);
            Assert.Equal(0.5, result.Sentiment);
            Assert.Equal(new[] { "house", "perro", "feliz" }, result.KeyPhrases);
            // RawResult keeps one reply per line, and three of them must start with the document
            // of id 1, matching the three analysis types requested in Analyze.
            Assert.Equal(3, result.RawResult.Split('\n').Count(reply => reply.StartsWith("{\"documents\":[{\"id\":\"1\",")));
        }

        [Fact]
        public void EmptyTextGivesTheServiceError()
        {
            var result = Analyze(string.Empty);

            Assert.Contains("Document text is empty.", result.Error);
            Assert.Null(result.Language);
            Assert.Null(result.Sentiment);
        }

        [Fact]
        public void AReplyWithoutDocumentsIsReportedInError()
        {
            var result = Analyze("The good cat.", key: null);

            Assert.Contains("Could not parse the response of the service: ", result.Error);
            Assert.Null(result.Language);
        }
    }
}
