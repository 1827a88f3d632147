/*
 * Debugger command that copies the debug output panel's contents by calling CopyContents on
 * rcd.DebugTerminal; its title and description are localized strings.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.copyOutput", null, Keys.None, true, true)]
  class CopyOutputCommand : DebuggerCommand
  {
    public CopyOutputCommand()
    {
      Title = Localization.LocalizeString("Copy Output", 15);
      Description = Localization.LocalizeString("Copy output panel contents", 16);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.DebugTerminal.CopyContents();
    }
  }
}
