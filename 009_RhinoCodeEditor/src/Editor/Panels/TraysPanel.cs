using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels.Splitters;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// Base of the side and bottom panels: their tab tray bar beside the one tray shown now.
/// </summary>
internal abstract class TraysPanel<TTabTray, TTray> : BasePanelSplitterTabTray<TTabTray>
    where TTabTray : TabTray, new()
{
    public override TTabTray TrayBar { get; } = new TTabTray();

    protected TraysPanel()
    {
        Content = new TableLayout(new TableRow(TrayBar, new TableCell(_host, true)));
    }

    /// <summary>
    /// Every tray of the panel, shown or not.
    /// </summary>
    public IEnumerable<Control> Trays => _trays.Values;

    protected void SetTrays(Dictionary<TTray, Control> trays) => _trays = trays;

    protected bool TryGetTray(TTray tray, out Control control) => _trays.TryGetValue(tray, out control);

    /// <summary>
    /// A tray the panel does not hold leaves the shown one as it is.
    /// </summary>
    protected bool ShowTray(TTray tray)
    {
        if (!_trays.TryGetValue(tray, out var control))
            return false;

        _host.Content = control;
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Trays not shown are not children of the panel, so they are disposed here.
            foreach (var tray in _trays.Values)
                tray.Dispose();
        }

        base.Dispose(disposing);
    }

    private readonly Panel _host = new Panel();
    private Dictionary<TTray, Control> _trays = new Dictionary<TTray, Control>();
}
