/*
 * Stacks items vertically and keeps focus exclusive. When an item becomes focused, the handler
 * clears focus on every other item. It then shows only the focused item, or shows all items once
 * none is focused.
 */
using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// Items stacked top to bottom; while one item is focused the others are hidden.
/// </summary>
internal class ControlStack : Panel
{
    private readonly List<ControlStackItem> _items = new List<ControlStackItem>();
    private readonly StackLayout _stack = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

    public ControlStack() => Content = _stack;

    public IReadOnlyList<ControlStackItem> Items => _items;

    public void AddItem(ControlStackItem item)
    {
        _items.Add(item);
        _stack.Items.Add(new StackLayoutItem(item, false));
        // Only items added here are watched and take part in the focus rule.
        item.FocusedChanged += OnItemFocusedChanged;
    }

    private void OnItemFocusedChanged(object sender, EventArgs e)
    {
        var focused = (ControlStackItem)sender;
        if (focused.Focused)
        {
            // Clearing focus on the others raises their FocusedChanged too, which re-enters this
            // handler with an unfocused sender. Those nested calls only recompute visibility.
            foreach (ControlStackItem item in _items)
                if (!ReferenceEquals(item, focused))
                    item.Focused = false;
        }

        // With three items and the second focused, only the second is visible; unfocusing it makes
        // all three visible again.
        bool anyFocused = _items.Any(i => i.Focused);
        foreach (ControlStackItem item in _items)
            item.Visible = !anyFocused || item.Focused;
    }
}
