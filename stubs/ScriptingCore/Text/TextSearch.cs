// Stands in for the scripting runtime's text search and replace: criteria, matches and replacing in a code's text.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Text
{
  public class TextSearchCriteria
  {
    public string SearchTerm { get; }
    public bool IsCaseSensitive { get; }
    public bool IsRegex { get; }
    public bool IsWholeWord { get; }

    public TextSearchCriteria(string searchTerm, bool isCaseSensitive = false, bool isRegex = false, bool isWholeWord = false)
    {
      SearchTerm = searchTerm ?? string.Empty;
      IsCaseSensitive = isCaseSensitive;
      IsRegex = isRegex;
      IsWholeWord = isWholeWord;
    }

    /// <summary>The expression the term stands for; false for an empty term or an invalid regular expression.</summary>
    public bool TryGetRegex(out Regex regex)
    {
      regex = null;
      if (SearchTerm.Length == 0)
        return false;
      string pattern = IsRegex ? SearchTerm : Regex.Escape(SearchTerm);
      if (IsWholeWord)
        pattern = $@"\b{pattern}\b";
      try
      {
        regex = new Regex(pattern, IsCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        return true;
      }
      catch (System.ArgumentException)
      {
        return false;
      }
    }
  }

  public class TextSearchReplaceCriteria : TextSearchCriteria
  {
    public string ReplaceTerm { get; }

    public TextSearchReplaceCriteria(string searchTerm, string replaceTerm, bool isCaseSensitive = false, bool isRegex = false, bool isWholeWord = false)
      : base(searchTerm, isCaseSensitive, isRegex, isWholeWord)
    {
      ReplaceTerm = replaceTerm ?? string.Empty;
    }
  }

  /// <summary>A found text and where it starts.</summary>
  public sealed class TextSearchMatch
  {
    public TextPosition Position { get; }
    public string Text { get; }

    public TextSearchMatch(TextPosition position, string text)
    {
      Position = position;
      Text = text;
    }
  }

  public static class TextSearchExtensions
  {
    public static IEnumerable<TextSearchMatch> Search(this TextContainer text, TextSearchCriteria criteria)
    {
      string value = text.ToString();
      if (!criteria.TryGetRegex(out var regex))
        return Enumerable.Empty<TextSearchMatch>();
      var matches = new List<TextSearchMatch>();
      foreach (Match m in regex.Matches(value))
      {
        value.TryGetPosition(m.Index, out var position);
        matches.Add(new TextSearchMatch(position, m.Value));
      }
      return matches;
    }

    public static bool ReplaceFirst(this TextContainer text, TextSearchReplaceCriteria criteria, out TextSearchMatch match) =>
      text.ReplaceFirst(TextPosition.Start, criteria, out match);

    public static bool ReplaceFirst(this TextContainer text, TextPosition position, TextSearchReplaceCriteria criteria) =>
      text.ReplaceFirst(position, criteria, out _);

    /// <summary>Replaces the first match at or after the position.</summary>
    public static bool ReplaceFirst(this TextContainer text, TextPosition position, TextSearchReplaceCriteria criteria, out TextSearchMatch match)
    {
      match = null;
      string value = text.ToString();
      if (!criteria.TryGetRegex(out var regex) || !value.TryGetIndex(position, out int start))
        return false;
      var found = regex.Match(value, start);
      if (!found.Success)
        return false;
      value.TryGetPosition(found.Index, out var at);
      match = new TextSearchMatch(at, found.Value);
      string replacement = criteria.IsRegex ? found.Result(criteria.ReplaceTerm) : criteria.ReplaceTerm;
      text.Set(value.Substring(0, found.Index) + replacement + value.Substring(found.Index + found.Length));
      return true;
    }

    /// <summary>Replaces every match; the matches are the found texts at their positions before replacing.</summary>
    public static bool ReplaceAny(this TextContainer text, TextSearchReplaceCriteria criteria, out TextSearchMatch[] matches)
    {
      matches = text.Search(criteria).ToArray();
      if (matches.Length == 0 || !criteria.TryGetRegex(out var regex))
        return false;
      string value = text.ToString();
      text.Set(criteria.IsRegex ? regex.Replace(value, criteria.ReplaceTerm) : regex.Replace(value, _ => criteria.ReplaceTerm));
      return true;
    }
  }
}
