/*
 * Debugger command that asks the active code view to add a watch expression; it derives from
 * WithDebuggerPausedCommand and takes a localized title and description.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.newWatch", null, Keys.None, true, true)]
  class AddWatchExpressionCommand : WithDebuggerPausedCommand
  {
    public AddWatchExpressionCommand()
    {
      Title = Localization.LocalizeString("Add Expression", 7);
      Description = Localization.LocalizeString("Add Expression", 8);
    }
    public override void ExecuteWith(RCD rcd)
    {
      // The null-conditional call makes this a no-op when no code is active.
      rcd.ActiveCode?.AddWatchExpression();
    }
  }
}
