/*
 * Declares the debugger command registered under the newFuncBreakpoint id, with a localized title
 * and description; its UpdateState sets Enabled to false each time state is refreshed.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.newFuncBreakpoint", null, Keys.None, true, true)]
  class AddFunctionBreakpointCommand : DebuggerCommand
  {
    public AddFunctionBreakpointCommand()
    {
      Title = Localization.LocalizeString("Add Function Breakpoint", 5);
      Description = Localization.LocalizeString("Add Function Breakpoint", 6);
    }

    public override void ExecuteWith(RCD rcd)
    {
    }
    public override void UpdateState(RCD rcd)
    {
      Enabled = false;
    }
  }
}
