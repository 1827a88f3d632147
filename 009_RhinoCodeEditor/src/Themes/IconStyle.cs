namespace RhinoCodeEditor.Themes;

/// <summary>
/// The states an icon is drawn in; they combine (highlighted and hovered), and each picks a
/// resource suffix.
/// </summary>
[Flags]
public enum IconStyle
{
  Default = 0,
  None = Default,
  Highlighted = 1,
  Hover = 2,
  Hovered = Hover,
  HighlightedHover = Highlighted | Hover,
  Disabled = 4,
  Collapsed = 8,
  Hot = 16,
  Program = 32,
}
