// Stand-in: the Microsoft Text Analytics v2.0 languages, sentiment and keyPhrases routes, answered
// by TextRules. Not the real service.
using System.Text.Json.Nodes;

namespace CognitiveServices;

public static class MicrosoftRoutes
{
    private const string Base = "/text/analytics/v2.0/";

    public static void Map(WebApplication app)
    {
        app.MapPost(Base + "languages", (HttpRequest request) => Documents(request, (id, text) =>
        {
            var hits = TextRules.StopWordHits(text).Where(hit => hit.Value > 0).OrderByDescending(hit => hit.Value).ToList();
            var total = hits.Sum(hit => hit.Value);
            // Only en, es, fr and de are detected here, by stop-word counts, and a text with none
            // of those words is reported as English with score 1; the real service recognises many
            // more languages.
            var languages = hits.Count == 0
                ? new[] { new { name = TextRules.LanguageName("en"), iso6391Name = "en", score = 1.0 } }
                : hits.Select(hit => new { name = TextRules.LanguageName(hit.Key), iso6391Name = hit.Key, score = (double)hit.Value / total }).ToArray();
            return new { id, detectedLanguages = languages };
        }));

        app.MapPost(Base + "sentiment", (HttpRequest request) =>
            Documents(request, (id, text) => new { id, score = (TextRules.SentimentOf(text).Score + 1) / 2 }));

        app.MapPost(Base + "keyPhrases", (HttpRequest request) =>
            Documents(request, (id, text) => new { id, keyPhrases = TextRules.Keywords(text).Select(keyword => keyword.Text) }));
    }

    /// <summary>
    /// Checks the key, answers each document with text through <paramref name="answer"/> and
    /// puts each empty one into errors.
    /// </summary>
    private static async Task<IResult> Documents(HttpRequest request, Func<string, string, object> answer)
    {
        if (string.IsNullOrEmpty(request.Headers["Ocp-Apim-Subscription-Key"]))
        {
            return TextRules.Reply(new { statusCode = 401, message = "Access denied due to invalid subscription key." }, 401);
        }
        var documents = (await JsonNode.ParseAsync(request.Body))["documents"].AsArray()
            .Select(document => (Id: (string)document["id"], Text: (string)document["text"] ?? string.Empty)).ToList();
        return TextRules.Reply(new
        {
            documents = documents.Where(document => document.Text.Length > 0).Select(document => answer(document.Id, document.Text)),
            errors = documents.Where(document => document.Text.Length == 0).Select(document => new { id = document.Id, message = "Document text is empty." })
        });
    }
}
