/*
 * Menu item created disabled, so it serves as a non-clickable heading.
 */
using Eto.Forms;

namespace RhinoCodeEditor.Editor.Menus;

internal class LabelMenuItem : RhinoCodeEditor.Menus.BaseMenuItem
{
    public LabelMenuItem()
    {
        Enabled = false;
    }
}
