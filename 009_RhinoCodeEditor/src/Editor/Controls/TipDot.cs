/*
 * Image view with a tooltip, showing the theme's compact tip-dot icon and left blank if the theme
 * lacks that icon.
 */
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Controls;

sealed class TipDot : ImageView
{
    public TipDot(string tip)
    {
        ToolTip = tip;
        if (ThemeRegistry.ActiveTheme.TryGetIcon("editor.tipDot", out var icon, IconStyle.Default, IconSize.Compact))
        {
            Image = icon;
        }
    }
}
