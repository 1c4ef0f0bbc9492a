using System;
using UiPath.Cognitive.Text.Analysis;

namespace Example
{
    /// <summary>
    /// The caller's own engine, loaded as <see cref="Engine.External"/> by its assembly-qualified
    /// name "Example.WordCountService, Example": it counts the words of the text.
    /// </summary>
    public class WordCountService : ITextService
    {
        public IResult Analyze(string text, IOptions options)
        {
            return new WordCountResult
            {
                WordCount = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length
            };
        }
    }

    /// <summary>
    /// Represents the result of the word count engine
    /// </summary>
    public class WordCountResult : Result
    {
        /// <summary>
        /// Gets or sets the number of words in the text
        /// </summary>
        public int WordCount { get; set; }
    }
}
