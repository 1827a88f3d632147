/*
 * Holds a horizontal row of controls stretched to the tray's height. Helpers add or insert
 * controls, separators and fixed-width spacers. UpdateTheme passes the theme on to each item that
 * implements IThemedControl.
 */
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A row of controls on one side of a control board.
/// </summary>
internal class ControlBoardTray : Panel
{
    private readonly StackLayout _stack = new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Stretch };

    public ControlBoardTray() => Content = _stack;

    public int Spacing
    {
        get => _stack.Spacing;
        set => _stack.Spacing = value;
    }

    public Control AddToTray(Control control, bool expand = false)
    {
        // With expand set to true, the control takes the row's spare width.
        _stack.Items.Add(new StackLayoutItem(control, expand));
        return control;
    }

    public void InsertToTray(int index, Control control, bool expand = false) => _stack.Items.Insert(index, new StackLayoutItem(control, expand));

    public Control AddSeparatorToTray(bool vertical = true) => AddToTray(new Separator(vertical));

    public void InsertSeparatorToTray(int index = 0, bool vertical = true) => InsertToTray(index, new Separator(vertical));

    /// <summary>
    /// An empty panel of the given width serves only to hold space.
    /// </summary>
    public Control AddSpacerToTray(int width) => AddToTray(new Panel { Width = width });

    public virtual void UpdateTheme()
    {
        // Items that are not IThemedControl, such as spacer panels, are skipped.
        foreach (StackLayoutItem item in _stack.Items)
            (item.Control as IThemedControl)?.UpdateTheme();
    }
}
