/*
 * Editor command that clears the notification currently shown by the active editor state, handing
 * the work to that state's DismissNotification.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Logger;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.dismissNotification")]
  sealed class DismissNotification : WithInitCommand
  {
    public DismissNotification()
    {
      Title = "Dismiss Notification".Localize();
      Description = "Clear active notification".Localize();
    }

    public override void ExecuteWith(RCE rce)
    {
      rce.ActiveState.DismissNotification();
    }
  }
}
