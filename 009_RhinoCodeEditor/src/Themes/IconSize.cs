namespace RhinoCodeEditor.Themes;

/// <summary>
/// The size class of an icon; the theme gives each its pixel size.
/// </summary>
public enum IconSize
{
  Default = 0,
  Medium = Default,
  Compact,
  Small = Compact,
  Menu,
}
