namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Enabled once the editor has finished initializing.
/// </summary>
abstract class WithInitCommand : BaseCommand
{
  public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange;

  public override void UpdateState(RCE rce)
  {
    Enabled = rce.ActiveState.CurrentState != EditorState.Initializing;
  }
}
