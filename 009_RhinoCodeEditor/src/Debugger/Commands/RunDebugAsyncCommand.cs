/*
 * Debugger command that starts debugging the active script by calling rcd.OnDebugRequested, the
 * same call RunDebugCommand makes; it differs from it only in id, title, description and attribute
 * key.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.debugCodeAsync", null, Keys.None, true, true)]
  class RunDebugAsyncCommand : WithDebuggerReadyCommand
  {
    public RunDebugAsyncCommand()
    {
      Title = Localization.LocalizeString("Debug (Async)", 29);
      Description = Localization.LocalizeString("Debug Active Script Asynchronously", 30);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.OnDebugRequested();
    }
  }
}
