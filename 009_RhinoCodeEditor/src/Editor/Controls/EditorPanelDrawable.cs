using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Controls;

/// <summary>
/// Base of the editor's self-drawn panels: restyled by the editor on theme changes and redrawn.
/// </summary>
internal abstract class EditorPanelDrawable : Drawable, IStyledControl
{
    public virtual StyleScope StyleScope => StyleScope.Theme;

    public virtual void UpdateStyle(RCE rce)
    {
        if (ThemeRegistry.ActiveTheme is Theme theme)
            BackgroundColor = theme.FieldColor;
        Invalidate();
    }
}
