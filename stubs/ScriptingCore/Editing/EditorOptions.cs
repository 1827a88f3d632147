// Stands in for the scripting runtime's code editor options: each switch is unset (null) until a user or a language sets it.
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Editing
{
  public sealed record EditorOptions
  {
    public bool? LineNumbers { get; init; }
    public bool? WhiteSpaces { get; init; }
    public bool? MiniMap { get; init; }
    public bool? Diagnostics { get; init; }
    public bool? Completion { get; init; }
    public bool? Formatting { get; init; }
    public bool? Hover { get; init; }
    public bool? Folding { get; init; }
    public bool? IndentationGuides { get; init; }
    public bool? WhiteSpaceIndent { get; init; }
    public CompleteOptions CompleteOptions { get; init; } = new CompleteOptions();
    /// <summary>Which diagnostics the editor shows in the code: errors and warnings.</summary>
    public DiagnoseOptions DiagnoseOptions { get; init; } = new DiagnoseOptions { Errors = true, Warnings = true };
  }
}
