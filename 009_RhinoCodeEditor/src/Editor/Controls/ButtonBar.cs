/*
 * A themed table layout used as a button strip, with horizontal spacing, side padding and height
 * taken from theme values. UpdateStyle ignores the editor argument and simply reapplies the theme.
 */
using Eto.Drawing;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Controls;

internal class ButtonBar : BaseTableLayout, IStyledControl
{
  public ButtonBar() {
    Style = "rhinocode.editor.buttonbar";
    Spacing = new Size(Theme.LayoutSpacing, 0);
    Padding = new Padding(Theme.LayoutSpacing, 0, Theme.LayoutSpacing, 0);

    Height = Theme.MinDashboardHeight;
  }

  public void UpdateStyle(RCE rce) =>
    UpdateTheme();
}
