// Stands in for the scripting runtime's text range: from a line and column to a line and column.
namespace Rhino.Runtime.Code.Text
{
  public readonly struct TextRange
  {
    /// <summary>No range (a context menu opened where no text is).</summary>
    public static TextRange Empty { get; } = new TextRange(0, 0, 0, 0);

    public TextPosition Start { get; }
    public TextPosition End { get; }
    public int EndLine => End.LineNumber;

    public TextRange(int startLine, int startColumn, int endLine, int endColumn)
    {
      Start = new TextPosition(startLine, startColumn);
      End = new TextPosition(endLine, endColumn);
    }

    public override string ToString() => $"{Start}-{End}";
  }
}
