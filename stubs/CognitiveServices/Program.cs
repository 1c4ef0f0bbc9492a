// Stand-in: a plain stand-in for the outside text services that the library calls (Google Natural
// Language and Translate, Microsoft Text Analytics v2.0, IBM Watson, IBM Watson NLU, a Stanford
// CoreNLP server), answering their wire formats by the word-list rules of TextRules. Not the real
// services.
namespace CognitiveServices;

public static class Program
{
    /// <summary>
    /// Builds the stand-in with every route mapped; the caller starts it (tests on port 0).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        GoogleRoutes.Map(app);
        MicrosoftRoutes.Map(app);
        WatsonRoutes.Map(app);
        CoreNlpRoute.Map(app);
        return app;
    }

    public static void Main(string[] args) => Create(args).Run();
}
