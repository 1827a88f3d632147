namespace RhinoCodeEditor.Themes;

/// <summary>
/// The state an icon is drawn in; it picks the resource suffix.
/// </summary>
public enum IconStyle
{
  Default = 0,
  None = Default,
  Highlighted,
  HighlightedHover,
  Collapsed,
  Hover,
  Hovered = Hover,
  Hot,
  Disabled,
  Program,
}
