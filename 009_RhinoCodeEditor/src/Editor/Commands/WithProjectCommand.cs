namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Adds to the editor-ready check: a project is open.
/// </summary>
abstract class WithProjectCommand : WithEditorReadyCommand
{
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveProjectChange;

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);
    Enabled &= rce.ActiveState.HasProject;
  }
}
