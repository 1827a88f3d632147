using RhinoCodeEditor.Editor.Controls;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// The bar above the editing area; shown and sized by the dashboard layout options.
/// </summary>
internal sealed class DashboardPanel : EditorPanel, IOptionsControl
{
    public DashboardPanel(RCE rce)
    {
    }

    public OptionsScope OptionsScope => OptionsScope.LayoutOptions;

    public void UpdateOptions(RCE rce)
    {
        Visible = rce.ActiveOptions.ShowDashboard;
        Height = rce.ActiveOptions.CompactDashboard ? CompactHeight : FullHeight;
    }

    private const int FullHeight = 36;
    private const int CompactHeight = 24;
}
