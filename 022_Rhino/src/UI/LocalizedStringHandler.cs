using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace Rhino.UI
{
  /// <summary>
  /// Handles interpolated localizable strings for <see cref="LocalizedString"/>.
  /// </summary>
  /// <remarks>
  /// Created by the compiler, essentially the same as <see cref="DefaultInterpolatedStringHandler"/>.
  /// Can also be created manually and filled, e.g. from data read from a file.
  /// </remarks>
  [InterpolatedStringHandler]
  public struct LocalizedStringHandler
  {
    readonly StringBuilder m_text;
    readonly List<string> m_values;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizedStringHandler"/> structure.
    /// </summary>
    /// <param name="literalLength">The number of constant characters outside of interpolation expressions in the interpolated string.</param>
    /// <param name="formattedCount">The number of interpolation expressions in the interpolated string.</param>
    public LocalizedStringHandler(int literalLength, int formattedCount)
    {
      // Capacity is only a starting size: each formatted value is assumed to be about 16
      // characters, so 10 literal characters and 2 holes reserve 42, and the builder still grows
      // past that if needed.
      m_text = new StringBuilder(literalLength + formattedCount * 16/*guess*/);
      m_values = new List<string>(formattedCount);
    }

    /// <summary>
    /// Writes the specified string to the localized string under construction.
    /// </summary>
    /// <param name="value">The string to write.</param>
    public void AppendLiteral(string value)
    {
      m_text.Append(value);
    }

    /// <summary>
    /// Writes the specified value to the localized string under construction.
    /// </summary>
    /// <typeparam name="T">The type of the value to write.</typeparam>
    /// <param name="value">The value to write.</param>
    public void AppendFormatted<T>(T value)
    {
      AppendFormatted(value, 0, null);
    }

    /// <summary>
    /// Writes the specified value to the localized string under construction.
    /// </summary>
    /// <typeparam name="T">The type of the value to write.</typeparam>
    /// <param name="value">The value to write.</param>
    /// <param name="format">The format to use.</param>
    public void AppendFormatted<T>(T value, string format)
    {
      AppendFormatted(value, 0, format);
    }


    /// <summary>
    /// Writes the specified value to the localized string with specified alignment.
    /// </summary>
    /// <typeparam name="T">The type of the value to write.</typeparam>
    /// <param name="value">The value to write.</param>
    /// <param name="alignment">Minimum number of characters that should be written for this value. If the value is negative, it indicates left-aligned and the required minimum is the absolute value.</param>
    public void AppendFormatted<T>(T value, int alignment)
    {
      AppendFormatted(value, alignment, null);
    }

    /// <summary>
    /// Writes the specified value to the localized string with specified alignment.
    /// </summary>
    /// <typeparam name="T">The type of the value to write.</typeparam>
    /// <param name="value">The value to write.</param>
    /// <param name="alignment">Minimum number of characters that should be written for this value. If the value is negative, it indicates left-aligned and the required minimum is the absolute value.</param>
    /// <param name="format">The format to use.</param>
    public void AppendFormatted<T>(T value, int alignment, string format)
    {
      // IFormattable values are formatted with the current culture, so the same number can read
      // differently per UI language; a null value becomes an empty string.
      var valueString = value is IFormattable formattable
        ? formattable.ToString(format, CultureInfo.CurrentCulture)
        : value?.ToString() ?? string.Empty;
      // Padding is applied before storing, so the value kept in m_values is exactly what was
      // written into the text, e.g. "7" with alignment 3 becomes "  7" and with -3 becomes "7  ".
      if (alignment > 0)
        valueString = valueString.PadLeft(alignment);
      else if (alignment < 0)
        valueString = valueString.PadRight(-alignment);
      m_values.Add(valueString);
      m_text.Append(valueString);
    }

    /// <summary>
    /// The null checks cover a default-constructed struct, whose fields were never assigned by the
    /// constructor.
    /// </summary>
    internal string[] Values => m_values?.ToArray() ?? new string[0];
    internal string Text => m_text?.ToString() ?? string.Empty;

    /// <summary>
    /// Extracts the template from the text of an interpolated string expression and
    /// saves the holes, i.e. its interpolation parts in their original order.
    /// </summary>
    internal static string TemplateFromSource(string source, out string[] holes)
    {
      holes = null;
      if (string.IsNullOrEmpty(source))
        return null;
      var text = source.Trim();
      bool verbatim;
      int i;
      // Raw interpolated strings starting with three quotes are rejected here because their
      // quoting rules differ; they fall through to return null.
      if (text.StartsWith("$\"", StringComparison.Ordinal) && !text.StartsWith("$\"\"\"", StringComparison.Ordinal))
      {
        verbatim = false;
        i = 2;
      }
      else if (text.StartsWith("$@\"", StringComparison.Ordinal))
      {
        verbatim = true;
        i = 3;
      }
      else if (text.StartsWith("@$\"", StringComparison.Ordinal))
      {
        verbatim = true;
        i = 3;
      }
      else return null; // not an interpolated string
      var template = new StringBuilder(text.Length);
      var holeList = new List<string>();
      int n = text.Length;
      while (i < n)
      {
        char c = text[i];
        if (c == '"')
        {
          if (verbatim && i + 1 < n && text[i + 1] == '"')
          {
            template.Append('"');
            i += 2;
          }
          else
          {
            // A lone quote ends the string only when it is the last character; anything after it,
            // such as a concatenation, makes the source unusable as a template.
            if (i != n - 1)
              return null;
            holes = holeList.ToArray();
            return template.ToString();
          }
        }
        else if (c == '{' || c == '}')
        {
          // Escaped braces stay doubled in the template so that FillHoles can still tell them
          // apart from holes.
          if (i + 1 < n && text[i + 1] == c)
          {
            template.Append(c, 2);
            i += 2;
          }
          else if (c == '}')
            return null;
          else
          {
            var end = FindHoleEnd(text, i);
            if (end < 0)
              return null;
            // The hole is kept with its braces, alignment and format, e.g. "{count,3:N0}", and the
            // same text is written into the template so FillHoles can match it there.
            var hole = text.Substring(i, end - i + 1);
            holeList.Add(hole);
            template.Append(hole);
            i = end + 1;
          }
        }
        else if (c == '\\' && !verbatim)
        {
          if (i + 1 >= n)
            return null;
          var esc = text[i + 1];
          i += 2;
          switch (esc)
          {
            case 'n': template.Append('\n'); break;
            case 'r': template.Append('\r'); break;
            case 't': template.Append('\t'); break;
            case '\\': template.Append('\\'); break;
            case '"': template.Append('"'); break;
            case '\'': template.Append('\''); break;
            case '0': template.Append('\0'); break;
            case 'a': template.Append('\a'); break;
            case 'b': template.Append('\b'); break;
            case 'f': template.Append('\f'); break;
            case 'v': template.Append('\v'); break;
            case 'x':
            case 'u':
            case 'U':
              int maxLen = esc == 'u' ? 4 : (esc == 'U' ? 8 : 4);
              int hexLen = 0;
              while (hexLen < maxLen && i + hexLen < n && Uri.IsHexDigit(text[i + hexLen]))
                hexLen++;
              if (hexLen == 0 || (esc != 'x' && hexLen != maxLen))
                return null;
              var code = int.Parse(text.Substring(i, hexLen), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
              if (esc == 'U')
              {
                // \U values above the last Unicode code point are rejected, since ConvertFromUtf32
                // accepts only valid scalar values.
                if (code > 0x10FFFF)
                  return null;
                template.Append(char.ConvertFromUtf32(code));
              }
              else
                template.Append((char)code);
              i += hexLen;
              break;
            default:
              return null;
          }
        }
        else
        {
          template.Append(c);
          i++;
        }
      }
      // Reached when the input runs out before a closing quote.
      return null; // no end quote
    }

    /// <summary>
    /// Finds the matching end of the <paramref name="start"/> hole, i.e. the hole's
    /// closing <c>}</c> which is not an escaped <c>{{</c>. Handles alignment, format
    /// and <c>?:</c> parts including nested parentheses and string literals.
    /// </summary>
    static int FindHoleEnd(string s, int start)
    {
      int depth = 0;
      for (int i = start + 1; i < s.Length; i++)
      {
        char c = s[i];
        switch (c)
        {
          // Depth counts brackets opened inside the hole, so a colon or brace inside them does not
          // end the hole.
          case '(': case '[': case '{': depth++; break;
          case ')': case ']': depth--; break;
          case '}':
            if (depth == 0)
              return i;
            depth--; break;
          case ':':
            if (depth == 0) // the hole's format specifier extends to its end
              return s.IndexOf('}', i + 1);
            break;
          case '\"':
          case '\'':
            // the string within a hole does not need escaping to fit the enclosing string
            bool atVerbatimQuote = c == '\"' && i > 0 && s[i - 1] == '@';
            i++;
            while (i < s.Length)
            {
              if (atVerbatimQuote)
              {
                if (s[i] == '\"')
                {
                  if (i + 1 < s.Length && s[i + 1] == '\"')
                    i++;
                  else
                    break;
                }
              }
              else if (s[i] == '\\')
                i++;
              else if (s[i] == c)
                break;
              i++;
            }
            // An unterminated literal inside a hole makes the whole hole invalid.
            if (i >= s.Length)
              return -1;
            break;
        }
      }
      return -1;
    }

    /// <summary>
    /// Fills the interpolation holes of the localized (i.e. already *structurally* translated)
    /// <paramref name="localized"/> template with their <paramref name="holes"/>' currently written <paramref name="values"/>.
    /// At each opening brace of the template the longest matching hole expression is replaced by its value,
    /// while the rest of the template, which might have been translated, is kept.
    /// Accordingly, hole values can occur reordered or multiple times in the translated string.
    /// </summary>
    internal static string FillHoles(string localized, string[] holes, string[] values)
    {
      var text = new StringBuilder(localized.Length + 32);
      int n = localized.Length;
      int i = 0;
      while (i < n)
      {
        char c = localized[i];
        // Doubled braces in the translation are written out as single braces.
        if ((c == '{' || c == '}') && i + 1 < n && localized[i + 1] == c) // "{{" => "{", "}}" => "}"
        {
          text.Append(c);
          i += 2;
        }
        else if (c == '{')
        {
          // pick the longest matching hole, e.g. holes "{p}" and "{p.X}"
          int maxIndex = -1;
          for (int h = 0; h < holes.Length; h++)
          {
            // Matching is ordinal against the template text at this position, so the translated
            // template must keep the hole text character for character.
            if (string.CompareOrdinal(localized, i, holes[h], 0, holes[h].Length) == 0
              && (maxIndex < 0 || holes[h].Length > holes[maxIndex].Length))
              maxIndex = h;
          }
          if (maxIndex < 0)
            return null; // mismatch, too few holes or translation structure does not match
          // The same value can be written as often as its hole appears in the translation, and in
          // any order.
          text.Append(values[maxIndex]);
          i += holes[maxIndex].Length;
        }
        else
        {
          text.Append(c);
          i++;
        }
      }
      return text.ToString();
    }
  }
}
