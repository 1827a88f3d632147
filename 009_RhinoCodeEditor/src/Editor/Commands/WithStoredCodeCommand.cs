/*
 * Base for editor commands that need stored code: it is enabled only while editing, and only when
 * an active code exists whose StoredStatus is not None. Initializing, idling and every restore,
 * play, debug or profile state disable it.
 */
namespace RhinoCodeEditor.Editor.Commands;

internal abstract class WithStoredCodeCommand : WithEditorReadyCommand
{

  public override void UpdateState(RCE rce) {
    var state = rce.ActiveState;

    switch (state.CurrentState) {
      case RCEState.State.Initializing:
        Enabled = false;
        break;
      case RCEState.State.Idling:
        Enabled = false;
        break;
      case RCEState.State.EditingCode:
        var stateCode = state.ActiveCode;
        Enabled = (stateCode is not null) && (stateCode.Code.StoredStatus != Rhino.Runtime.Code.Storage.StorageStatus.None);
        break;
      case RCEState.State.RestoringCode:
      case RCEState.State.PlayingCode:
      case RCEState.State.PlayingForeverCode:
      case RCEState.State.DebuggingCode:
      case RCEState.State.ProfilingCode:
        Enabled = false;
        break;
    }
  }
}
