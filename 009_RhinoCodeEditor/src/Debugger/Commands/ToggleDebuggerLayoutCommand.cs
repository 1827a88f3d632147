/*
 * Switches the window between the wide width and its start width while keeping its right edge
 * fixed. The command is highlighted while the window is wide, and it stays enabled regardless of
 * debugger state.
 */
namespace RhinoCodeEditor.Debugger.Commands
{
  using Attributes;
  using Eto.Drawing;
  using Rhino.UI;

  [CommandId("rhinocode.debugger.toggleLayout")]
  class ToggleDebuggerLayoutCommand : DebuggerCommand
  {
    public ToggleDebuggerLayoutCommand()
    {
      Title = Localization.LocalizeString("Toggle Layout", 39);
      Description = Localization.LocalizeString("Toggle debugger layout", 40);
    }

    /// <inheritdoc />
    public override void ExecuteWith(RCD rcd)
    {
      // Example: Width 400, WindowWideWidth 800 and X 1000 give X 600 and width 800, so the right
      // edge stays at 1400.
      if (rcd.Width < RCD.WindowWideWidth)
      {
        rcd.Bounds = new Rectangle(
          new Point(
            rcd.Location.X -
            (RCD.WindowWideWidth - rcd.Width),
            rcd.Location.Y),
          new Size(RCD.WindowWideWidth, rcd.Height));

        Highlighted = true;
      }
      else
      {
        // Moving X right by the width removed keeps the right edge in place when narrowing; Y and
        // height are unchanged.
        rcd.Bounds = new Rectangle(
          new Point(
            rcd.Location.X +
            (rcd.Width - RCD.WindowStartSize.Width),
            rcd.Location.Y),
          new Size(RCD.WindowStartSize.Width, rcd.Height));

        Highlighted = false;
      }
    }

    /// <inheritdoc />
    public override void UpdateState(RCD rcd)
    {
      // Layout can be switched at any time, so the base active-code checks are bypassed.
      Enabled = true;
    }
  }
}
