using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels.Splitters;

/// <summary>
/// The side of a <see cref="PanelSplitter{TTabTray}" /> that holds the tab tray panel.
/// </summary>
internal enum PanelSplitterTabTray
{
    Panel1,
    Panel2,
}

/// <summary>
/// Raised when a splitter's tab tray panel is dragged open or reduced below its tray size.
/// </summary>
internal delegate void PanelSplitterHandler();

/// <summary>
/// A panel that carries a tab tray bar a splitter sizes against.
/// </summary>
internal interface IPanelSplitterTabTray
{
    TabTray TabTrayBar { get; }
}
