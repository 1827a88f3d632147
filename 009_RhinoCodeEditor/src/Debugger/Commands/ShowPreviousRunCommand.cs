/*
 * Debugger command that asks the active code's tray to show the previous results; its UpdateState
 * sets Enabled to false on every refresh.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.showPrevRun", null, Keys.None, true, true)]
  class ShowPreviousRunCommand : DebuggerCommand
  {
    public ShowPreviousRunCommand()
    {
      Title = Localization.LocalizeString("Show Previous Results", 35);
      Description = Localization.LocalizeString("Show previous results", 36);
    }
    public override void ExecuteWith(RCD rcd)
    {
      // The null-conditional on ActiveCode makes this a no-op when no code is active.
      rcd.ActiveCode?.Tray.ShowPreviousResults();
    }
    public override void UpdateState(RCD rcd)
    {
      Enabled = false;
    }
  }
}
