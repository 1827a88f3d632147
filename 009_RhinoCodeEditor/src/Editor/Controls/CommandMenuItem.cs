/*
 * A command-bound menu item that joins the editor's styling pass at theme scope and restyles
 * itself by reapplying the theme.
 */
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Interface;

namespace RhinoCodeEditor.Editor.Controls;

internal class CommandMenuItem : RhinoCodeEditor.Menus.CommandMenuItem, IStyledControl
{
    public CommandMenuItem(BaseCommand command) : base(command)
    {
    }

    StyleScope IStyledControl.StyleScope => StyleScope.Theme;

    void IStyledControl.UpdateStyle(RCE rce)
    {
        UpdateTheme();
    }
}
