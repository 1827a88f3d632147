using Rhino.Runtime.Code.Diagnostics;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

/// <summary>
/// Carries the diagnostic selected in the diagnostics tray.
/// </summary>
internal sealed class DiagnosticsTraySelectionChangedArgs : EventArgs
{
  public Diagnostic Diagnostic { get; }

  public DiagnosticsTraySelectionChangedArgs(Diagnostic diagnostic)
  {
    Diagnostic = diagnostic;
  }
}
