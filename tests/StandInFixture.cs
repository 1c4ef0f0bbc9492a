using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace TextAnalysis.Tests
{
    /// <summary>
    /// Starts the stand-in services in-process on 127.0.0.1 with a free port, once for all the
    /// test classes of its collection.
    /// </summary>
    public sealed class StandInFixture : IAsyncLifetime
    {
        private WebApplication _app;

        public string Url { get; private set; }

        public async Task InitializeAsync()
        {
            _app = CognitiveServices.Program.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await _app.StartAsync();
            Url = _app.Urls.Single();
        }

        public async Task DisposeAsync() => await _app.DisposeAsync();
    }

    [CollectionDefinition(Name)]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
        public const string Name = "stand-in";
    }
}
