using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  /// <summary>
  /// Debugger command that asks the active code's tray to show the next results; its UpdateState
  /// sets Enabled to false on every refresh.
  /// </summary>
  [CommandId("rhinocode.debugger.showNextRun", null, Keys.None, true, true)]
  class ShowNextResultsCommand : DebuggerCommand
  {
    public ShowNextResultsCommand()
    {
      Title = Localization.LocalizeString("Show Next Results", 33);
      Description = Localization.LocalizeString("Show next results", 34);
    }

    public override void ExecuteWith(RCD rcd)
    {
      // The null-conditional on ActiveCode makes this a no-op when no code is active.
      rcd.ActiveCode?.Tray.ShowNextResults();
    }
    public override void UpdateState(RCD rcd)
    {
      Enabled = false;
    }
  }
}
