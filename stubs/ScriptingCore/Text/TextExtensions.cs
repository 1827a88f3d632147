// Stands in for the scripting runtime's string helpers: lines, characters and 1-based positions in a text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino.Runtime.Code.Text
{
  public static class TextExtensions
  {
    public static string[] ToLines(this string text) => text.ToLines(false);

    public static string[] ToLines(this string text, bool keepEmpty) => text.ToLinesLazy(keepEmpty).ToArray();

    public static IEnumerable<string> ToLinesLazy(this string text, bool keepEmpty)
    {
      using (var reader = new StringReader(text ?? string.Empty))
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          if (keepEmpty || line.Length > 0)
            yield return line;
        }
      }
    }

    public static bool TryGetCharacter(this string text, int index, out char character)
    {
      character = default;
      if (text is null || index < 0 || index >= text.Length)
        return false;
      character = text[index];
      return true;
    }

    /// <summary>The line and column of a character index.</summary>
    public static bool TryGetPosition(this string text, int index, out TextPosition position)
    {
      position = TextPosition.None;
      if (text is null || index < 0 || index > text.Length)
        return false;
      int line = 1, column = 1;
      for (int i = 0; i < index; i++)
      {
        if (text[i] == '\n')
        {
          line++;
          column = 1;
        }
        else
          column++;
      }
      position = new TextPosition(line, column);
      return true;
    }

    /// <summary>The character index of a line and column.</summary>
    public static bool TryGetIndex(this string text, TextPosition position, out int index)
    {
      index = -1;
      if (text is null || position.LineNumber < 1 || position.ColumnNumber < 1)
        return false;
      int line = 1, start = 0;
      while (line < position.LineNumber)
      {
        start = text.IndexOf('\n', start);
        if (start < 0)
          return false;
        start++;
        line++;
      }
      var end = text.IndexOf('\n', start);
      if (end < 0)
        end = text.Length;
      if (start + position.ColumnNumber - 1 > end)
        return false;
      index = start + position.ColumnNumber - 1;
      return true;
    }

    /// <summary>The path as a uri; null for an empty path, which names nothing.</summary>
    public static Uri ToUri(this string path)
    {
      return !string.IsNullOrWhiteSpace(path) && Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out var uri) ? uri : null;
    }

    public static Uri ToUri(this string path, UriKind kind) => Uri.TryCreate(path, kind, out var uri) ? uri : null;

    /// <summary>The path as a uri; a relative one is resolved against the base uri when one is given.</summary>
    public static Uri ToUri(this string path, UriKind kind, Uri baseUri)
    {
      var uri = path.ToUri(kind);
      return uri is not null && !uri.IsAbsoluteUri && baseUri is not null ? new Uri(baseUri, uri) : uri;
    }

    /// <summary>The text without the line breaks it ends in.</summary>
    public static string TrimEndNewLine(this string text) => text?.TrimEnd('\r', '\n');
  }
}
