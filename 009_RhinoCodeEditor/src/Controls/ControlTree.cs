using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A tree grid of the editor's trays: no header, rows painted in the active theme.
/// </summary>
internal class ControlTree : TreeGridView
{
    public ControlTree()
    {
        ShowHeader = false;
        Border = BorderType.None;
        AllowMultipleSelection = false;
    }

    public virtual void UpdateTheme()
    {
        if (ThemeRegistry.ActiveTheme is Theme theme)
            BackgroundColor = theme.FieldColor;
    }
}
