// Stand-in: the Google Natural Language annotateText and Google Translate v2 routes, answered by
// TextRules. Not the real services.
using System.Text.Json.Nodes;

namespace CognitiveServices;

public static class GoogleRoutes
{
    public static void Map(WebApplication app)
    {
        app.MapPost("/v1/documents:annotateText", async (HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body);
            var content = (string)body["document"]?["content"] ?? string.Empty;
            if (string.IsNullOrEmpty(request.Query["key"]))
            {
                // Any non-empty key is accepted here, whereas the real Natural Language API
                // rejects keys it does not recognise.
                return Error("The request is missing a valid API key.");
            }
            if (content.Length == 0)
            {
                return Error("The document is empty.");
            }

            var features = body["features"];
            var reply = new Dictionary<string, object> { ["language"] = TextRules.Language(content) };
            if ((bool?)features?["extractDocumentSentiment"] == true)
            {
                reply["documentSentiment"] = Sentiment(content);
            }
            if ((bool?)features?["extractEntities"] == true)
            {
                // Every entity gets type OTHER here, unlike the real API, which assigns types such
                // as PERSON or LOCATION.
                reply["entities"] = TextRules.Entities(content).Select(entity => new
                {
                    name = entity.Name,
                    type = "OTHER",
                    metadata = new { wikipedia_url = "https://en.wikipedia.org/wiki/" + entity.Name.Replace(' ', '_') },
                    salience = entity.Salience,
                    mentions = entity.Offsets.Select(offset => new { text = new { content = entity.Name, beginOffset = offset }, type = "PROPER" })
                });
            }
            if ((bool?)features?["extractSyntax"] == true)
            {
                reply["sentences"] = TextRules.Sentences(content).Select(sentence => new
                {
                    text = new { content = sentence.Content, beginOffset = sentence.Begin },
                    sentiment = Sentiment(sentence.Content)
                });
            }
            return TextRules.Reply(reply);
        });

        app.MapPost("/language/translate/v2", async (HttpRequest request) =>
        {
            var body = await JsonNode.ParseAsync(request.Body);
            if (string.IsNullOrEmpty(request.Query["key"]))
            {
                return Error("The request is missing a valid API key.");
            }
            if (string.IsNullOrEmpty((string)body["target"]))
            {
                return Error("Invalid Value");
            }
            var translated = TextRules.Translate((string)body["q"] ?? string.Empty, (string)body["source"], (string)body["target"]);
            return TextRules.Reply(new { data = new { translations = new[] { new { translatedText = translated } } } });
        });
    }

    private static object Sentiment(string text)
    {
        var sentiment = TextRules.SentimentOf(text);
        return new { score = sentiment.Score, magnitude = sentiment.Magnitude };
    }

    private static IResult Error(string message) =>
        TextRules.Reply(new { error = new { code = 400, message, status = "INVALID_ARGUMENT" } }, 400);
}
