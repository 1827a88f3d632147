/*
 * Debugger command that closes the debugger window by calling rcd.Close; it derives from
 * WithDebuggerReadyCommand and passes Keys.W to its CommandId attribute.
 */
using RhinoCodeEditor.Attributes;
using Eto.Forms;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.closeDebugger", null, Keys.W, true, true)]
  class CloseDebuggerCommand : WithDebuggerReadyCommand
  {
    public CloseDebuggerCommand()
    {
      Title = Localization.LocalizeString("Close Debugger", 13);
      Description = Localization.LocalizeString("Close debugger window", 14);
    }

    public override void ExecuteWith(RCD rcd)
    {
      rcd.Close();
    }
  }
}
