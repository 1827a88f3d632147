// Stands in for the scripting runtime's text range: from a line and column to a line and column.
namespace Rhino.Runtime.Code.Text
{
  public readonly struct TextRange
  {
    public TextPosition Start { get; }
    public TextPosition End { get; }

    public TextRange(int startLine, int startColumn, int endLine, int endColumn)
    {
      Start = new TextPosition(startLine, startColumn);
      End = new TextPosition(endLine, endColumn);
    }

    public override string ToString() => $"{Start}-{End}";
  }
}
