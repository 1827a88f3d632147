using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A <see cref="Splitter" /> whose grab bar follows the active theme.
/// </summary>
internal abstract class BaseSplitter : Splitter
{
    public virtual void UpdateTheme()
    {
        if (ThemeRegistry.ActiveTheme is Theme theme)
            BackgroundColor = theme.BorderColor;
    }
}
