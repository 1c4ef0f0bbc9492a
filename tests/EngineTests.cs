/*
 * Checks that Engine.External loads an ITextService from its assembly-qualified name and throws
 * ArgumentNullException for a type that cannot be found. Also checks that a failing engine call is
 * reported in the result's Error instead of being thrown.
 */
using System;
using UiPath.Cognitive.Text.Analysis;
using Xunit;

namespace TextAnalysis.Tests
{
    public class EngineTests
    {
        [Fact]
        public void ExternalEngineIsLoadedByItsClassName()
        {
            var result = (LengthResult)Engine.External
                .GetEngine(typeof(LengthService).AssemblyQualifiedName)
                .Analyze("four", new Options());

            Assert.Equal(4, result.Length);
            Assert.Throws<ArgumentNullException>(() => Engine.External.GetEngine("No.Such.Service, Nowhere"));
        }

        [Fact]
        public void AFailingCallIsReportedInError()
        {
            // These options carry no BaseServiceUrl; the test expects the exception's type name in
            // Error rather than a thrown exception.
            var result = Engine.StanfordCoreNlp.GetEngine().Analyze("Some text.", new Options { AnalysisType = StanfordCoreNlpAnalysisTypes.Sentiment });

            Assert.Contains("ArgumentNullException", result.Error);
        }

        public class LengthService : ITextService
        {
            public IResult Analyze(string text, IOptions options) => new LengthResult { Length = text.Length };
        }

        public class LengthResult : Result
        {
            public int Length { get; set; }
        }
    }
}
