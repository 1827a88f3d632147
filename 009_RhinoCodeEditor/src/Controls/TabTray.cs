using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// The bar of tray tabs along a panel. A compact bar is hidden and takes no room; its owner moves
/// the tabs elsewhere (the status bar's compact tray).
/// </summary>
internal class TabTray : Panel
{
    public event EventHandler CompactChanged;

    /// <summary>
    /// Raises CompactChanged only when the value changes.
    /// </summary>
    public bool Compact
    {
        get => _compact;
        set
        {
            if (_compact == value)
                return;

            _compact = value;
            Visible = !value;
            CompactChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private bool _compact;
}
