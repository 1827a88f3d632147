namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Toggles a console tray that lists the active code's diagnostics of one severity.
/// </summary>
internal abstract class ConsoleDiagsTrayToggleCommand : ConsoleTrayToggleCommand
{
  public DiagnosticSeverity Severity { get; }

  protected ConsoleDiagsTrayToggleCommand(Panels.ConsoleTray tray, DiagnosticSeverity severity)
    : base(tray) => Severity = severity;
}
