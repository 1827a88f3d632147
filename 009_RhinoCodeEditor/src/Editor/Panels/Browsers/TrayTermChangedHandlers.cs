namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// Raised by a browser tray when the search criteria typed into it change.
/// </summary>
internal delegate void ExplorerTrayTermChangedHandler(ExplorerTrayCriteria criteria);

internal delegate void SearchTrayTermChangedHandler(SearchTrayCriteria criteria);

internal delegate void HelpTrayTermChangedHandler(HelpTrayCriteria criteria);
