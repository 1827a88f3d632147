namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Adds to the editor-ready check: a code is active and no preview is shown.
/// </summary>
abstract class WithCodeCommand : WithEditorReadyCommand
{
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveCodeChange |
    StateScope.PreviewChanged;

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);
    Enabled &= rce.ActiveState.HasCode && !rce.ActiveState.HasPreview;
  }
}
