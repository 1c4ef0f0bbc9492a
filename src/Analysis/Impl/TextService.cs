/*
 * Serves as the shared base for the text services. Analyze runs the subclass's Process, turns any
 * exception that escapes into an error entry, and returns the subclass's Result whether or not
 * Process succeeded. AddError and AddErrors append to Result.Error, one entry per line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UiPath.Cognitive.Text.Analysis.Impl
{
    internal abstract class TextService : ITextService
    {
        protected abstract Result Result { get; }
        protected abstract void Process(string text, IOptions options);

        /// <summary>
        /// Callers get a result even on failure and must check Error. A thrown exception
        /// contributes its full ToString text.
        /// </summary>
        public IResult Analyze(string text, IOptions options)
        {
            try
            {
                Process(text, options);
            }
            catch (Exception ex)
            {
                AddError(ex.ToString());
            }

            return Result;
        }

        /// <summary>
        /// Each error object is appended through its string form. For example, an existing a plus
        /// errors b and c gives a, b and c on three lines.
        /// </summary>
        protected void AddErrors(IEnumerable<object> errors)
        {
            var errorString = new StringBuilder(Result.Error);
            foreach (var error in errors)
            {
                if (errorString.Length > 0)
                {
                    errorString.AppendLine();
                }

                errorString.Append(error);
            }

            Result.Error = errorString.ToString();
        }

        protected void AddError(string error)
        {
            // Null or empty messages are dropped, so no blank line is added.
            if (string.IsNullOrEmpty(error))
            {
                return;
            }

            var errorString = new StringBuilder(Result.Error);

            if (errorString.Length > 0)
            {
                errorString.AppendLine();
            }

            errorString.Append(error);
            Result.Error = errorString.ToString();
        }
    }
}
