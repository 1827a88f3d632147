using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A text label in a control board tray, coloured as tray text.
/// </summary>
internal class ControlBoardLabel : Label, IThemedControl
{
    public ControlBoardLabel() => VerticalAlignment = VerticalAlignment.Center;

    public virtual void UpdateTheme() => TextColor = ThemeRegistry.ActiveTheme.TrayTextColor;
}
