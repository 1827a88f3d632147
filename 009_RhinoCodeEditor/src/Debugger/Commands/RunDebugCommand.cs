/*
 * Debugger command that starts debugging the active script by calling rcd.OnDebugRequested; it
 * derives from WithDebuggerReadyCommand and passes Keys.Shift | Keys.R to its attribute.
 */
using RhinoCodeEditor.Attributes;
using Eto.Forms;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.debugCode", null, Keys.Shift | Keys.R, true, true)]
  class RunDebugCommand : WithDebuggerReadyCommand
  {
    public RunDebugCommand()
    {
      Title = Localization.LocalizeString("Debug", 31);
      Description = Localization.LocalizeString("Debug active script", 32);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.OnDebugRequested();
    }
  }
}
