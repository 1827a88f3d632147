using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Controls;

namespace RhinoCodeEditor.Editor.Panels.Splitters;

/// <summary>
/// Base for panels hosted by a PanelSplitter; exposes their tab tray through the interface.
/// </summary>
internal abstract class BasePanelSplitterTabTray<TTabTray> : EditorPanel, IPanelSplitterTabTray
    where TTabTray : TabTray
{
    #region Properties

    /// <summary>
    /// Gets the <see cref="TabTray" /> that this <see cref="BasePanelSplitterTabTray{TTabTray}" /> references.
    /// </summary>
    public abstract TTabTray TrayBar { get; }

    /// <summary>
    /// Gets the <see cref="TabTray" /> that this <see cref="BasePanelSplitterTabTray{TTabTray}" /> references.
    /// </summary>
    TabTray IPanelSplitterTabTray.TabTrayBar => TrayBar;

    #endregion
}
