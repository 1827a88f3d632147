/*
 * Shows a code's name and its language side by side as two tray labels in one horizontal row.
 * UpdateFrom fills the labels, and UpdateTheme recolours them.
 */
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// Names a code in a tray: its title, then its language.
/// </summary>
internal class CodeLabel : Panel, IThemedControl
{
    private readonly ControlBoardLabel _title = new ControlBoardLabel();
    private readonly ControlBoardLabel _language = new ControlBoardLabel();
    private readonly StackLayout _stack = new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Center };

    public CodeLabel()
    {
        _stack.Items.Add(_title);
        _stack.Items.Add(_language);
        Content = _stack;
    }

    public int Spacing
    {
        get => _stack.Spacing;
        set => _stack.Spacing = value;
    }

    public void UpdateFrom(Code code)
    {
        // With no title, the last segment of the code's URI stands in: a URI ending in
        // /scripts/test.py gives "test.py". With neither a title nor a URI, the label is empty.
        _title.Text = string.IsNullOrEmpty(code.Title) ? code.Uri?.Segments.LastOrDefault() ?? string.Empty : code.Title;
        _language.Text = code.Language?.Id.GetTitle() ?? string.Empty;
    }

    public void UpdateTheme()
    {
        _title.UpdateTheme();
        _language.UpdateTheme();
    }
}
