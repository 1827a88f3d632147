/*
 * Builds seven browser trays and registers each one under its BrowsersTray key with the TraysPanel
 * base. The layout options set whether the tray bar is compact, and each change of the active
 * browser shows the tray the state names. The trays are also exposed as properties, so other code
 * can reach a tray directly.
 */
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// The side panel: shows the browser tray the state names active.
/// </summary>
internal sealed class BrowserPanel : TraysPanel<BrowserPanel.BrowsersTabTray, BrowsersTray>, IOptionsControl, IStatedControl
{
    /// <summary>
    /// An empty subclass that serves only as the tab tray type argument for TraysPanel.
    /// </summary>
    public sealed class BrowsersTabTray : TabTray
    {
    }

    public ProjectTray Project { get; }
    public ExplorerTray Explorer { get; }
    public TemplatesTray Templates { get; }
    public ExamplesTray Examples { get; }
    public TestsTray Tests { get; }
    public SearchTray Search { get; }
    public HelpTray Help { get; }

    public BrowserPanel(RCE rce)
    {
        Project = new ProjectTray(rce);
        Explorer = new ExplorerTray(rce);
        Templates = new TemplatesTray(rce);
        Examples = new ExamplesTray(rce);
        Tests = new TestsTray(rce, true);
        Search = new SearchTray(rce);
        Help = new HelpTray(rce);

        // Each enum key maps to one tray. A key left out of this dictionary is not found by
        // TryGetTray, so CanActivateTray returns false for it.
        SetTrays(new Dictionary<BrowsersTray, Control>
        {
            [BrowsersTray.Project] = Project,
            [BrowsersTray.Explorer] = Explorer,
            [BrowsersTray.Templates] = Templates,
            [BrowsersTray.Examples] = Examples,
            [BrowsersTray.Tests] = Tests,
            [BrowsersTray.Search] = Search,
            [BrowsersTray.Help] = Help,
        });
    }

    /// <summary>
    /// A tray can be activated when the panel holds it and it is enabled.
    /// </summary>
    public bool CanActivateTray(BrowsersTray tray) => TryGetTray(tray, out var control) && control.Enabled;

    public OptionsScope OptionsScope => OptionsScope.LayoutOptions;

    /// <summary>
    /// Runs only for layout-option changes, as OptionsScope declares.
    /// </summary>
    public void UpdateOptions(RCE rce)
    {
        TrayBar.Compact = rce.ActiveOptions.CompactBrowser;
    }

    public StateScope StateScope => StateScope.ActiveBrowserChanged;

    /// <summary>
    /// Called on ActiveBrowserChanged, as StateScope declares, and switches the visible tray to the
    /// one the state names.
    /// </summary>
    public void UpdateState(RCE rce) => ShowTray(rce.ActiveState.ActiveBrowser);
}
