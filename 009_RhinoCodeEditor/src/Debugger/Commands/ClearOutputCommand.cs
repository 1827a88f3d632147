/*
 * Debugger command that empties the debug output panel by calling ClearContents on
 * rcd.DebugTerminal; its title and description are localized strings.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.clearOutput", null, Keys.None, true, true)]
  class ClearOutputCommand : DebuggerCommand
  {
    public ClearOutputCommand()
    {
      Title = Localization.LocalizeString("Clear Output", 11);
      Description = Localization.LocalizeString("Clear output panel contents", 12);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.DebugTerminal.ClearContents();
    }
  }
}
