/*
 * Shows or hides the debug terminal panel and keeps the command highlighted exactly while the
 * panel is visible; it is always enabled.
 */
namespace RhinoCodeEditor.Debugger.Commands
{
  using Attributes;
  using Rhino.UI;

  [CommandId("rhinocode.debugger.toggleOutput")]
  class ToggleDebuggerOutputCommand : DebuggerCommand
  {
    public ToggleDebuggerOutputCommand()
    {
      Title = Localization.LocalizeString("Toggle Output", 41);
      Description = Localization.LocalizeString("Toggle debugger output panel", 42);
    }

    /// <inheritdoc />
    public override void ExecuteWith(RCD rcd)
    {
      rcd.DebugTerminal.Visible = !rcd.DebugTerminal.Visible;
      // Read after the flip, so the highlight follows the new visibility.
      Highlighted = rcd.DebugTerminal.Visible;
    }

    /// <inheritdoc />
    public override void UpdateState(RCD rcd)
    {
      Enabled = true;
    }
  }
}
