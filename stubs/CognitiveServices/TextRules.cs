// Stand-in: the plain text rules behind every route of the stand-in services (sentences, tokens,
// word lists, language, sentiment, entities, keywords, a small en-es word table). Not a real
// language analyser.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace CognitiveServices;

public sealed record Token(string Word, int Begin, bool IsWord)
{
    public int End => Begin + Word.Length;
}

public sealed record Sentence(string Content, int Begin, List<Token> Tokens);

public sealed record Sentiment(double Score, string Label, int Magnitude, double Joy, double Sadness);

public sealed record Entity(string Name, List<int> Offsets, double Salience);

public sealed record Keyword(string Text, double Relevance);

public static class TextRules
{
    public static readonly string[] Languages = { "en", "es", "fr", "de" };

    private static readonly Dictionary<string, string> LanguageNames = new()
    {
        ["en"] = "English", ["es"] = "Spanish", ["fr"] = "French", ["de"] = "German"
    };

    private static readonly Dictionary<string, HashSet<string>> StopWords = new()
    {
        ["en"] = List("the a an and is are of to in it this that with"),
        ["es"] = List("el la los las y es de que en un una"),
        ["fr"] = List("le la les et est de un une des du que"),
        ["de"] = List("der die das und ist nicht ein eine zu mit")
    };

    private static readonly HashSet<string> Positive = List("good great excellent love like happy nice wonderful best");
    private static readonly HashSet<string> Negative = List("bad terrible awful hate sad worst poor horrible angry");

    private static readonly Dictionary<string, string> EnglishToSpanish = new(StringComparer.OrdinalIgnoreCase)
    {
        ["hello"] = "hola", ["world"] = "mundo", ["good"] = "bueno", ["friend"] = "amigo", ["cat"] = "gato",
        ["dog"] = "perro", ["house"] = "casa", ["the"] = "el", ["and"] = "y", ["is"] = "es"
    };

    private static readonly Dictionary<string, string> SpanishToEnglish =
        EnglishToSpanish.ToDictionary(pair => pair.Value, pair => pair.Key, StringComparer.OrdinalIgnoreCase);

    private static readonly Regex TokenPattern = new(@"[\p{L}\p{N}']+|[^\s\p{L}\p{N}']");

    /// <summary>
    /// Replies as UTF-8 JSON with every character written as it is, names as given.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private static HashSet<string> List(string words) => new(words.Split(' '), StringComparer.OrdinalIgnoreCase);

    public static IResult Reply(object body, int statusCode = 200) => Results.Json(body, Json, statusCode: statusCode);

    public static string LanguageName(string iso) => LanguageNames[iso];

    public static bool InWordList(string word) =>
        Positive.Contains(word) || Negative.Contains(word) || StopWords.Values.Any(words => words.Contains(word));

    /// <summary>
    /// Words (letters, digits, apostrophes) and single other characters, at their offsets plus
    /// <paramref name="offset"/>.
    /// </summary>
    public static List<Token> Tokens(string text, int offset = 0) =>
        TokenPattern.Matches(text).Select(match => new Token(match.Value, match.Index + offset, !IsPunctuation(match.Value))).ToList();

    private static bool IsPunctuation(string token) => token.Length == 1 && !char.IsLetterOrDigit(token[0]) && token[0] != '\'';

    /// <summary>
    /// Splits after '.', '!' or '?' followed by white space or the end; trims; drops empty ones.
    /// </summary>
    public static List<Sentence> Sentences(string text)
    {
        var sentences = new List<Sentence>();
        var start = 0;
        for (var i = 0; i < text.Length; i++)
        {
            if ((text[i] == '.' || text[i] == '!' || text[i] == '?') && (i + 1 == text.Length || char.IsWhiteSpace(text[i + 1])))
            {
                AddSentence(sentences, text, start, i + 1);
                start = i + 1;
            }
        }
        AddSentence(sentences, text, start, text.Length);
        return sentences;
    }

    private static void AddSentence(List<Sentence> sentences, string text, int start, int end)
    {
        var part = text.Substring(start, end - start);
        var content = part.Trim();
        if (content.Length > 0)
        {
            var begin = start + part.Length - part.TrimStart().Length;
            sentences.Add(new Sentence(content, begin, Tokens(content, begin)));
        }
    }

    /// <summary>
    /// Stop-word hits of each language, in the order en, es, fr, de.
    /// </summary>
    public static Dictionary<string, int> StopWordHits(string text)
    {
        var words = Tokens(text).Where(token => token.IsWord).ToList();
        return Languages.ToDictionary(language => language, language => words.Count(token => StopWords[language].Contains(token.Word)));
    }

    /// <summary>
    /// The language with most stop words; a tie goes to the earlier one, none gives en.
    /// </summary>
    public static string Language(string text)
    {
        var hits = StopWordHits(text);
        return Languages.Aggregate((best, language) => hits[language] > hits[best] ? language : best);
    }

    public static Sentiment SentimentOf(string text)
    {
        var words = Tokens(text).Where(token => token.IsWord).ToList();
        var p = words.Count(token => Positive.Contains(token.Word));
        var n = words.Count(token => Negative.Contains(token.Word));
        var magnitude = p + n;
        var score = magnitude == 0 ? 0 : (double)(p - n) / magnitude;
        var label = score > 0 ? "positive" : score < 0 ? "negative" : "neutral";
        return new Sentiment(score, label, magnitude, magnitude == 0 ? 0 : (double)p / magnitude, magnitude == 0 ? 0 : (double)n / magnitude);
    }

    /// <summary>
    /// The runs of consecutive capitalised words none of which is in a word list, as
    /// (first token index, token count).
    /// </summary>
    public static List<(int First, int Count)> EntityRuns(List<Token> tokens)
    {
        var runs = new List<(int First, int Count)>();
        for (var i = 0; i < tokens.Count; i++)
        {
            var count = 0;
            while (i + count < tokens.Count && IsEntityWord(tokens[i + count]))
            {
                count++;
            }
            if (count > 0)
            {
                runs.Add((i, count));
                i += count;
            }
        }
        return runs;
    }

    /// <summary>
    /// The indexes of the tokens that stand in an entity run.
    /// </summary>
    public static HashSet<int> EntityWords(List<Token> tokens) =>
        EntityRuns(tokens).SelectMany(run => Enumerable.Range(run.First, run.Count)).ToHashSet();

    private static bool IsEntityWord(Token token) => token.IsWord && char.IsUpper(token.Word[0]) && !InWordList(token.Word);

    /// <summary>
    /// The entities in order of first appearance, with the offsets of their occurrences; salience
    /// is their share of all entity occurrences.
    /// </summary>
    public static List<Entity> Entities(string text)
    {
        var tokens = Tokens(text);
        var occurrences = EntityRuns(tokens)
            .Select(run => (Name: text.Substring(tokens[run.First].Begin, tokens[run.First + run.Count - 1].End - tokens[run.First].Begin), Offset: tokens[run.First].Begin))
            .ToList();
        return occurrences.GroupBy(occurrence => occurrence.Name)
            .Select(group => new Entity(group.Key, group.Select(occurrence => occurrence.Offset).ToList(), (double)group.Count() / occurrences.Count))
            .ToList();
    }

    /// <summary>
    /// The entities' texts, then the other distinct words of four letters or more in no word list,
    /// in order of first appearance; relevance is occurrences over those of the most frequent one.
    /// </summary>
    public static List<Keyword> Keywords(string text)
    {
        var tokens = Tokens(text);
        var entityTokens = EntityWords(tokens);
        var counts = Entities(text).Select(entity => (Text: entity.Name, Count: entity.Offsets.Count)).ToList();
        counts.AddRange(tokens.Where((token, index) => token.IsWord && !entityTokens.Contains(index) && token.Word.Count(char.IsLetter) >= 4 && !InWordList(token.Word))
            .GroupBy(token => token.Word, StringComparer.OrdinalIgnoreCase)
            .Select(group => (Text: group.First().Word, Count: group.Count())));
        var most = counts.Count == 0 ? 1 : counts.Max(keyword => keyword.Count);
        return counts.Select(keyword => new Keyword(keyword.Text, (double)keyword.Count / most)).ToList();
    }

    /// <summary>
    /// Translates word by word between English and Spanish through the small table, keeping an
    /// initial capital; other words and other language pairs stay as they are.
    /// </summary>
    public static string Translate(string text, string source, string target)
    {
        var table = source == "en" && target == "es" ? EnglishToSpanish : source == "es" && target == "en" ? SpanishToEnglish : null;
        if (table == null)
        {
            return text;
        }
        return TokenPattern.Replace(text, match =>
            !table.TryGetValue(match.Value, out var word) ? match.Value
            : char.IsUpper(match.Value[0]) ? char.ToUpperInvariant(word[0]) + word.Substring(1) : word);
    }
}
