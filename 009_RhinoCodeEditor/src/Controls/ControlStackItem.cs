using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A headered item of a <see cref="ControlStack"/>: it collapses to its header, and a focused item
/// takes the stack's space while the others collapse.
/// </summary>
internal class ControlStackItem : HeaderedPanel
{
    private bool _focused;

    public event EventHandler FocusedChanged;

    /// <summary>
    /// Whether only the header shows.
    /// </summary>
    public bool Collapsed
    {
        get => !m_container.Visible;
        set
        {
            if (m_container.Visible == !value)
                return;
            m_container.Visible = !value;
            OnCollapseChanged();
        }
    }

    public bool Focused
    {
        get => _focused;
        set
        {
            if (_focused == value)
                return;
            _focused = value;
            OnFocusedChanged();
        }
    }

    protected virtual void OnCollapseChanged() { }

    protected virtual void OnFocusedChanged()
    {
        if (_focused)
            Collapsed = false;
        FocusedChanged?.Invoke(this, EventArgs.Empty);
    }

    protected void OnToggleTrayCommand(object sender, EventArgs e) => Collapsed = !Collapsed;

    protected void OnFocusTrayCommand(object sender, EventArgs e) => Focused = !Focused;

    protected override void OnHeaderClicked(object sender, MouseEventArgs e) => Collapsed = !Collapsed;
}
