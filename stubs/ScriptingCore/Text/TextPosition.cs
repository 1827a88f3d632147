// Stands in for the scripting runtime's text positions (1-based line and column) and the converters that map them between texts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Text
{
  public readonly struct TextPosition : IEquatable<TextPosition>
  {
    public static TextPosition None { get; } = new TextPosition(0, 0);
    public static TextPosition Start { get; } = new TextPosition(1, 1);

    public int LineNumber { get; }
    public int ColumnNumber { get; }

    public TextPosition(int lineNumber, int columnNumber = 1)
    {
      LineNumber = lineNumber;
      ColumnNumber = columnNumber;
    }

    public bool Equals(TextPosition other) => LineNumber == other.LineNumber && ColumnNumber == other.ColumnNumber;

    public override bool Equals(object obj) => obj is TextPosition p && Equals(p);

    public override int GetHashCode() => LineNumber * 397 ^ ColumnNumber;

    public static bool operator ==(TextPosition a, TextPosition b) => a.Equals(b);

    public static bool operator !=(TextPosition a, TextPosition b) => !a.Equals(b);

    public override string ToString() => $"{LineNumber}:{ColumnNumber}";

    /// <summary>Reads "line" or "line:column" (both from 1).</summary>
    public static bool TryParse(string value, out TextPosition position)
    {
      position = None;
      var parts = (value ?? string.Empty).Split(':');
      if (parts.Length > 2 || !int.TryParse(parts[0].Trim(), out var line) || line < 1)
        return false;
      var column = 1;
      if (parts.Length == 2 && (!int.TryParse(parts[1].Trim(), out column) || column < 1))
        return false;
      position = new TextPosition(line, column);
      return true;
    }
  }

  /// <summary>Maps positions in a transformed text back to the text it was made from.</summary>
  public abstract class TextPositionConverter
  {
    public abstract TextPosition Convert(TextPosition position);

    public virtual IDictionary<TextPosition, TextPosition> Convert(IEnumerable<TextPosition> positions)
    {
      return positions.Distinct().ToDictionary(p => p, Convert);
    }
  }
}
