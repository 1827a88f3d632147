/*
 * Builds a two-row table: a header board at the theme's header height with a one-pixel bottom
 * border, and a container below it. The header's first left tray holds the title label. Clicks on
 * the header board go to OnHeaderClicked, which does nothing here and is virtual so derived panels
 * can override it.
 */
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A panel with a header board (its title on the left, tools on the right) above a container.
/// </summary>
internal class HeaderedPanel : Panel
{
    protected readonly ControlBoard m_header = new ControlBoard { BottomBorderThickness = 1, Height = Theme.HeaderHeight };
    protected readonly Panel m_container = new Panel();
    private readonly ControlBoardLabel _headerLabel = new ControlBoardLabel();

    public HeaderedPanel()
    {
        // LeftTray is the tray the header board made and showed in its constructor, so the label
        // appears on the header.
        m_header.LeftTray.AddToTray(_headerLabel);
        m_header.Clicked += OnHeaderClicked;
        // ScaleHeight lets the container fill the height that the header row leaves.
        Content = new TableLayout(m_header, new TableRow(m_container) { ScaleHeight = true });
    }

    public HeaderedPanel(string header) : this() => HeaderText = header;

    public string HeaderText
    {
        get => _headerLabel.Text;
        set => _headerLabel.Text = value;
    }

    public int HeaderHeight
    {
        get => m_header.Height;
        set => m_header.Height = value;
    }

    public virtual void UpdateTheme() => m_header.UpdateTheme();

    protected virtual void OnHeaderClicked(object? sender, MouseEventArgs? e) { }
}
