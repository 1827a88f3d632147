namespace RhinoCodeEditor.Themes;

/// <summary>
/// A control that redraws itself from the active theme.
/// </summary>
public interface IThemedControl
{
  void UpdateTheme();
}
