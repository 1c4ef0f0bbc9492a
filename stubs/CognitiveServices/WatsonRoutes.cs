// Stand-in: the IBM Watson combined text call and IBM Watson Natural Language Understanding
// analyze routes, answered by TextRules. Not the real services.
using System.Text;

namespace CognitiveServices;

public static class WatsonRoutes
{
    public static void Map(WebApplication app)
    {
        app.MapPost("/calls/text/TextGetCombinedData", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            string text = form["text"];
            if (string.IsNullOrEmpty(form["apikey"]) || string.IsNullOrEmpty(text))
            {
                return TextRules.Reply(new { status = "ERROR", statusInfo = string.IsNullOrEmpty(form["apikey"]) ? "invalid-api-key" : "content-is-empty" });
            }

            var sentiment = TextRules.SentimentOf(text);
            var reply = new Dictionary<string, object> { ["status"] = "OK", ["language"] = TextRules.LanguageName(TextRules.Language(text)).ToLowerInvariant() };
            foreach (var extract in ((string)form["extract"] ?? string.Empty).Split(','))
            {
                switch (extract)
                {
                    case "doc-sentiment":
                        reply["docSentiment"] = new { type = sentiment.Label, score = sentiment.Score };
                        break;
                    // Anger, disgust and fear are always 0 here, unlike the real service, which
                    // estimates all five emotions.
                    case "doc-emotion":
                        reply["docEmotions"] = Emotion(sentiment);
                        break;
                    case "entities":
                        reply["entities"] = TextRules.Entities(text).Select(entity => new { type = "Entity", relevance = entity.Salience, count = entity.Offsets.Count, text = entity.Name });
                        break;
                    case "keywords":
                        reply["keywords"] = TextRules.Keywords(text).Select(keyword => new { text = keyword.Text, relevance = keyword.Relevance });
                        break;
                }
            }
            return TextRules.Reply(reply);
        });

        app.MapGet("/natural-language-understanding/api/v1/analyze", (HttpRequest request) =>
        {
            // Any Basic header whose decoded credentials do not start with ':' passes, so the
            // password is never checked, unlike the real service.
            if (!HasUserName(request.Headers.Authorization))
            {
                request.HttpContext.Response.Headers.WWWAuthenticate = "Basic realm=\"nlu\"";
                return TextRules.Reply(new { error = "Unauthorized", code = 401 }, 401);
            }
            string text = request.Query["text"];
            string features = request.Query["features"];
            if (string.IsNullOrEmpty(features) || string.IsNullOrEmpty(text))
            {
                return TextRules.Reply(new { error = string.IsNullOrEmpty(features) ? "No features were requested." : "The text is empty.", code = 400 }, 400);
            }

            var names = features.Split(',');
            var sentences = TextRules.Sentences(text);
            var entities = TextRules.Entities(text);
            var keywords = TextRules.Keywords(text);
            var reply = new Dictionary<string, object>
            {
                ["language"] = TextRules.Language(text),
                ["usage"] = new { text_units = 1, text_characters = text.Length, features = names.Length }
            };
            foreach (var name in names)
            {
                switch (name)
                {
                    case "sentiment":
                        var sentiment = TextRules.SentimentOf(text);
                        reply["sentiment"] = new { document = new { score = sentiment.Score, label = sentiment.Label } };
                        break;
                    case "categories":
                        // Categories here are just the first three keywords with "/" prepended,
                        // not labels from the real service's category taxonomy.
                        reply["categories"] = keywords.Take(3).Select(keyword => new { label = "/" + keyword.Text, score = keyword.Relevance });
                        break;
                    case "concepts":
                        // Concepts here are the entities with a DBpedia link built from the name,
                        // rather than concepts the real service infers.
                        reply["concepts"] = entities.Select(entity => new { text = entity.Name, relevance = entity.Salience, dbpedia_resource = "http://dbpedia.org/resource/" + entity.Name.Replace(' ', '_') });
                        break;
                    case "entities":
                        reply["entities"] = entities.Select(entity => WithTone(request, name, sentences, new Dictionary<string, object>
                        {
                            ["type"] = "Entity", ["text"] = entity.Name, ["relevance"] = entity.Salience, ["count"] = entity.Offsets.Count,
                            ["disambiguation"] = new { name = entity.Name, subtype = Array.Empty<string>() }
                        }));
                        break;
                    case "keywords":
                        reply["keywords"] = keywords.Select(keyword => WithTone(request, name, sentences, new Dictionary<string, object> { ["text"] = keyword.Text, ["relevance"] = keyword.Relevance }));
                        break;
                }
            }
            return TextRules.Reply(reply);
        });
    }

    private static object Emotion(Sentiment sentiment) =>
        new { anger = 0.0, disgust = 0.0, fear = 0.0, joy = sentiment.Joy, sadness = sentiment.Sadness };

    private static bool HasUserName(string authorization) =>
        authorization != null && authorization.StartsWith("Basic ")
        && !Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).StartsWith(':');

    /// <summary>
    /// Adds the sentiment and emotion of the first sentence holding the item's text when the
    /// request asks for them (feature.sentiment, feature.emotion).
    /// </summary>
    private static Dictionary<string, object> WithTone(HttpRequest request, string feature, List<Sentence> sentences, Dictionary<string, object> item)
    {
        var sentence = sentences.FirstOrDefault(candidate => candidate.Content.Contains((string)item["text"], StringComparison.OrdinalIgnoreCase));
        var sentiment = TextRules.SentimentOf(sentence?.Content ?? string.Empty);
        if (request.Query[feature + ".sentiment"] == "true")
        {
            item["sentiment"] = new { score = sentiment.Score, label = sentiment.Label };
        }
        if (request.Query[feature + ".emotion"] == "true")
        {
            item["emotion"] = Emotion(sentiment);
        }
        return item;
    }
}
