using RhinoCodeEditor.Attributes;
using System.Linq;
using Eto.Forms;

namespace RhinoCodeEditor.Menus;

/// <summary>
/// A menu for the RhinoCode user interface.
/// </summary>
abstract class BaseMenu : MenuBar
{
    public BaseMenu()
    {
        // The concrete subclass picks its style through the attribute; inherited attributes are
        // ignored.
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
        // Refreshes only top-level command menus and items, and each CommandMenu handles its own
        // children.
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
