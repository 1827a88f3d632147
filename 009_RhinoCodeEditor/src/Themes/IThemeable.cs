namespace RhinoCodeEditor.Themes;

/// <summary>
/// A control that repaints itself in the active theme when told to.
/// </summary>
interface IThemeable
{
  void UpdateTheme();
}
