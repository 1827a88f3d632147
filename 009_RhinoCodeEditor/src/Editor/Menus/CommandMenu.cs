/*
 * Command menu that restyles itself with the current theme when the editor runs its styling pass.
 */
using RhinoCodeEditor.Interface;

namespace RhinoCodeEditor.Editor.Menus;

internal class CommandMenu : RhinoCodeEditor.Menus.CommandMenu, IStyledControl
{
    StyleScope IStyledControl.StyleScope => StyleScope.Theme;

    void IStyledControl.UpdateStyle(RCE rce)
    {
        UpdateTheme();
    }
}
