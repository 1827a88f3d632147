using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// The bar above the editing area; shown and sized by the dashboard layout options, it holds the
/// dashboard controls of the control board a host sets on the style.
/// </summary>
internal sealed class DashboardPanel : EditorPanel, IOptionsControl
{
    private IControlDashboard _dashboard;
    private bool _compact;

    public DashboardPanel(RCE rce)
    {
    }

    public OptionsScope OptionsScope => OptionsScope.LayoutOptions;

    public void UpdateOptions(RCE rce)
    {
        Visible = rce.ActiveOptions.ShowDashboard;
        _compact = rce.ActiveOptions.CompactDashboard;
        Height = _compact ? Theme.DashboardCompactHeight : Theme.DashboardHeight;
        Refresh();
    }

    public override StyleScope StyleScope => StyleScope.Theme | StyleScope.ControlBoard;

    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);
        _dashboard = rce.ActiveStyle.ControlBoard?.DashboardController;
        Content = _dashboard?.Panel;
        Refresh();
    }

    private void Refresh()
    {
        if (_dashboard is not null && ThemeRegistry.ActiveTheme is Theme theme)
            _dashboard.Refresh(theme, _compact);
    }
}
