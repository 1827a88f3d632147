// Stands in for the scripting runtime's text layout helpers: a text's indentation unit, line ending and imported namespaces, indented ranges and repeated occurrences.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Text
{
  /// <summary>Which transforms a code's text gets by itself.</summary>
  public enum TextTransformPolicy
  {
    None,
    Default,
  }

  public static class TextLayoutExtensions
  {
    static readonly Regex s_import = new Regex(@"^\s*(using\s+(?<ns>[\w.]+)\s*;|Imports\s+(?<ns>[\w.]+)\s*$|import\s+(?<ns>[\w.]+)\s*$|from\s+(?<ns>[\w.]+)\s+import\b)", RegexOptions.Multiline);

    /// <summary>The indentation unit: the shortest leading whitespace of an indented line; empty when no line is indented.</summary>
    public static string GetIndentation(this string text)
    {
      return text.ToLinesLazy(false)
        .Where(l => l.Trim().Length > 0)
        .Select(l => l.Substring(0, l.Length - l.TrimStart().Length))
        .Where(w => w.Length > 0)
        .OrderBy(w => w.Length)
        .FirstOrDefault() ?? string.Empty;
    }

    /// <summary>The line ending the text uses (its first one); the system's when it has none.</summary>
    public static string GetLineEnding(this string text)
    {
      var index = (text ?? string.Empty).IndexOfAny(new[] { '\r', '\n' });
      if (index < 0)
        return Environment.NewLine;
      return text[index] == '\r' && index + 1 < text.Length && text[index + 1] == '\n' ? "\r\n" : text[index].ToString();
    }

    /// <summary>The namespaces the text imports (C# using, VB Imports, Python import and from lines), in order.</summary>
    public static IEnumerable<string> GetImportedNamespaces(this string text) =>
      s_import.Matches(text ?? string.Empty).Cast<Match>().Select(m => m.Groups["ns"].Value).Distinct().ToArray();

    /// <summary>The indices of the value in the text; leading counts only the repeats the text starts with.</summary>
    public static IEnumerable<int> IndicesOf(this string text, string value, bool leading)
    {
      if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(value))
        yield break;
      for (int i = text.IndexOf(value, StringComparison.Ordinal); i >= 0; i = text.IndexOf(value, i + value.Length, StringComparison.Ordinal))
      {
        if (leading && i != 0 && text.Substring(0, i).Replace(value, string.Empty).Length > 0)
          yield break;
        yield return i;
      }
    }

    /// <summary>The lines (1-based) from the first to the last line that starts with the indentation.</summary>
    public static TextRange GetIndentedRange(this string[] lines, string indent)
    {
      int first = 0, last = 0;
      for (int i = 0; i < lines.Length; i++)
      {
        if (string.IsNullOrEmpty(indent) || !lines[i].StartsWith(indent) || lines[i].Trim().Length == 0)
          continue;
        if (first == 0)
          first = i + 1;
        last = i + 1;
      }
      return new TextRange(first, 1, last, last > 0 ? lines[last - 1].Length + 1 : 0);
    }
  }
}
