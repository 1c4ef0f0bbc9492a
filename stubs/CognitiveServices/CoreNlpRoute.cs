// Stand-in: the Stanford CoreNLP server's annotate route, answered by TextRules for the requested
// annotators. Not a real CoreNLP server.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace CognitiveServices;

public static class CoreNlpRoute
{
    private static readonly string[] SentimentNames = { "Very negative", "Negative", "Neutral", "Positive", "Very positive" };

    public static void Map(WebApplication app)
    {
        app.MapPost("/", async (HttpRequest request) =>
        {
            var properties = JsonNode.Parse((string)request.Query["properties"] ?? "{}");
            var annotators = ((string)properties["annotators"] ?? string.Empty).Split(',');
            var text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
            // As the real server does, a form-labelled body is decoded once as a form value is.
            if (request.ContentType?.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) == true)
            {
                text = WebUtility.UrlDecode(text);
            }
            var tokens = TextRules.Tokens(text);
            var position = tokens.Select((token, index) => (token.Begin, index)).ToDictionary(pair => pair.Begin, pair => pair.index);
            var entityWords = TextRules.EntityWords(tokens);

            var sentences = TextRules.Sentences(text).Select((sentence, index) =>
            {
                var reply = new Dictionary<string, object>
                {
                    ["index"] = index,
                    ["tokens"] = sentence.Tokens.Select((token, tokenIndex) =>
                    {
                        var at = position[token.Begin];
                        var entity = entityWords.Contains(at);
                        var digits = token.Word.All(char.IsDigit);
                        var initUpper = entity || tokenIndex == 0;
                        var annotated = new Dictionary<string, object>
                        {
                            ["index"] = tokenIndex + 1, ["word"] = token.Word, ["originalText"] = token.Word,
                            ["characterOffsetBegin"] = token.Begin, ["characterOffsetEnd"] = token.End,
                            ["before"] = text[(at == 0 ? 0 : tokens[at - 1].End)..token.Begin],
                            ["after"] = text[token.End..(at + 1 == tokens.Count ? text.Length : tokens[at + 1].Begin)]
                        };
                        if (annotators.Contains("lemma"))
                        {
                            var lower = token.Word.ToLowerInvariant();
                            // Lemmas here come only from lowercasing and dropping one final s from
                            // words of four or more letters, unlike CoreNLP's morphological
                            // lemmatizer, which also handles irregular forms.
                            annotated["lemma"] = lower.Length >= 4 && lower.EndsWith('s') && !lower.EndsWith("ss") ? lower[..^1] : lower;
                        }
                        if (annotators.Contains("pos"))
                        {
                            annotated["pos"] = digits ? "CD" : !token.IsWord ? token.Word : entity ? "NNP" : "NN";
                        }
                        if (annotators.Contains("ner"))
                        {
                            // Every entity word is tagged MISC here, whereas CoreNLP's tagger
                            // distinguishes classes such as PERSON, LOCATION and ORGANIZATION.
                            annotated["ner"] = entity ? "MISC" : digits ? "NUMBER" : "O";
                        }
                        if (annotators.Contains("truecase"))
                        {
                            annotated["truecase"] = initUpper ? "INIT_UPPER" : "LOWER";
                            annotated["truecaseText"] = initUpper ? char.ToUpperInvariant(token.Word[0]) + token.Word[1..].ToLowerInvariant() : token.Word.ToLowerInvariant();
                        }
                        return annotated;
                    })
                };
                if (annotators.Contains("sentiment"))
                {
                    var value = (int)Math.Round(2 + 2 * TextRules.SentimentOf(sentence.Content).Score, MidpointRounding.AwayFromZero);
                    reply["sentimentValue"] = value.ToString();
                    reply["sentiment"] = SentimentNames[value];
                    // The distribution is one-hot on the chosen class, whereas CoreNLP reports a
                    // probability for each of the five classes.
                    reply["sentimentDistribution"] = Enumerable.Range(0, SentimentNames.Length).Select(sentimentClass => sentimentClass == value ? 1.0 : 0.0);
                    reply["sentimentTree"] = "(" + value + " " + string.Join(" ", sentence.Tokens.Select(token => token.Word)) + ")";
                }
                if (annotators.Contains("openie"))
                {
                    var words = sentence.Tokens.Where(token => token.IsWord).Select(token => token.Word).ToList();
                    reply["openie"] = words.Count < 3
                        ? Array.Empty<object>()
                        : new object[] { new { subject = words[0], relation = words[1], @object = string.Join(" ", words.Skip(2)) } };
                }
                return reply;
            });
            return TextRules.Reply(new { sentences });
        });
    }
}
