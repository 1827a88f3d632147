using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Controls;

/// <summary>
/// Base of the editor's panels: restyled by the editor on theme changes.
/// </summary>
internal abstract class EditorPanel : Panel, IStyledControl
{
    public virtual StyleScope StyleScope => StyleScope.Theme;

    public virtual void UpdateStyle(RCE rce)
    {
        if (ThemeRegistry.ActiveTheme is Theme theme)
            BackgroundColor = theme.FieldColor;
    }
}
