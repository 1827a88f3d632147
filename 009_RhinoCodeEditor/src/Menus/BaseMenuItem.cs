/*
 * Abstract menu-item base that applies the StyleAttribute's style id from the concrete subclass in
 * both constructors; UpdateTheme is an empty virtual hook for subclasses.
 */
using RhinoCodeEditor.Attributes;
using System.Linq;
using Eto.Forms;

namespace RhinoCodeEditor.Menus;

abstract class BaseMenuItem : ButtonMenuItem
{
    public BaseMenuItem()
    {
        // GetType returns the derived type, and inherit false means only an attribute declared
        // directly on that class is used.
        if (GetType()
                .GetCustomAttributes(typeof(StyleAttribute), false)
                .FirstOrDefault() is StyleAttribute attribute)
        {
            Style = attribute.StyleId;
        }
    }

    public BaseMenuItem(Eto.Forms.Command command) : base(command)
    {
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
    }
}
