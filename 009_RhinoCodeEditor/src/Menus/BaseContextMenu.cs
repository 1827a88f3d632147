using System.Linq;
using Eto.Forms;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Menus;

/// <summary>
/// A context menu for the RhinoCode user interface.
/// </summary>
abstract class BaseContextMenu : ContextMenu
{
    public BaseContextMenu()
    {
        // Only a StyleAttribute declared on the concrete type counts, because inherit is false;
        // without one, Style keeps its default.
        if (GetType()
                .GetCustomAttributes(typeof(StyleAttribute), false)
                .FirstOrDefault() is StyleAttribute attribute)
        {
            Style = attribute.StyleId;
        }
    }

    /// <summary>
    /// Called when RhinoCode themes are updated.
    /// </summary>
    public virtual void UpdateTheme()
    {
        // Only direct items of the two command menu types are refreshed; other item types are
        // skipped.
        foreach (var menu in Items.OfType<CommandMenu>())
        {
            menu.UpdateTheme();
        }

        foreach (var menu in Items.OfType<CommandMenuItem>())
        {
            menu.UpdateTheme();
        }
    }
}
