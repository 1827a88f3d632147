namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// The trays of the bottom console panel.
/// </summary>
internal enum ConsoleTray
{
  Terminal,
  Info,
  Warnings,
  Errors,
  Diagnostics,
  Variables,
  Watch,
  CallStack,
  Breakpoints,
}

/// <summary>
/// The trays of the side browser panel.
/// </summary>
internal enum BrowsersTray
{
  Explorer,
  Templates,
  Examples,
  Tests,
  Project,
  Search,
  Help,
}
