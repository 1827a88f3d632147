// Stands in for the scripting runtime's line converter: maps positions in a text a transformer made back to the lines of the text it was given, from the lines the transformer inserted.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Text
{
  public sealed class TextLineConverter : TextPositionConverter
  {
    readonly List<KeyValuePair<uint, int>> m_moves = new List<KeyValuePair<uint, int>>();
    uint m_lastLine;

    /// <summary>The given line (1-based) became count more lines in the made text; the lines after it move down by count.</summary>
    public void Move(uint line, int count) => m_moves.Add(new KeyValuePair<uint, int>(line, count));

    /// <summary>The last line of the given text.</summary>
    public void End(uint lastLine) => m_lastLine = lastLine;

    public override TextPosition Convert(TextPosition position)
    {
      long line = position.LineNumber, shift = 0;
      foreach (var move in m_moves.OrderBy(m => m.Key))
      {
        long start = move.Key + shift;
        if (line < start)
          break;
        if (line <= start + move.Value)
          return new TextPosition((int)move.Key, position.ColumnNumber);
        shift += move.Value;
      }
      line -= shift;
      if (m_lastLine > 0 && line > m_lastLine)
        line = m_lastLine;
      return new TextPosition((int)System.Math.Max(1, line), position.ColumnNumber);
    }
  }
}
