/*
 * Base menu that joins the editor's styling pass at theme scope and restyles by reapplying the
 * theme.
 */
using Eto.Forms;
using RhinoCodeEditor.Interface;

namespace RhinoCodeEditor.Editor.Menus;

internal abstract class BaseMenu : RhinoCodeEditor.Menus.BaseMenu, IStyledControl
{
    public virtual StyleScope StyleScope => StyleScope.Theme;

    public virtual void UpdateStyle(RCE rce)
    {
        UpdateTheme();
    }
}
