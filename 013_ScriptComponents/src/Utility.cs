using System;
using System.Text.RegularExpressions;

namespace ScriptComponents
{
    internal static class Utility
    {
        /// <summary>
        /// Turns every line break (CRLF, CR or LF) into the platform's own, so stored scripts split
        /// and compare the same wherever they were saved.
        /// </summary>
        internal static string FixNewlines(string text)
        {
            if (text == null)
                return null;
            return Regex.Replace(text, "\r\n|\r|\n", Environment.NewLine);
        }
    }
}
