using Eto.Drawing;

namespace RhinoCodeEditor.Themes;

/// <summary>
/// The icons of one id in each style, loaded from a theme.
/// </summary>
public class IconSet
{
  protected Icon m_icon;
  protected Icon m_iconHover;
  protected Icon m_iconHigh;
  protected Icon m_iconHighHover;
  protected Icon m_iconDis;

  public string IconId { get; }

  public IconSize Size { get; }

  public IconSet(string iconId, IconSize size)
  {
    IconId = iconId;
    Size = size;
  }

  /// <summary>
  /// Reloads every style from the active theme; a style the theme lacks is cleared.
  /// </summary>
  public void UpdateTheme()
  {
    var theme = ThemeRegistry.ActiveTheme;
    m_icon = Load(theme, IconStyle.Default);
    m_iconHover = Load(theme, IconStyle.Hover);
    m_iconHigh = Load(theme, IconStyle.Highlighted);
    m_iconHighHover = Load(theme, IconStyle.HighlightedHover);
    m_iconDis = Load(theme, IconStyle.Disabled);
  }

  Icon Load(Theme theme, IconStyle style) =>
    theme is not null && theme.TryGetIcon(IconId, out var icon, style, Size) ? icon : null;

  public bool TryGetIcon(IconStyle style, out Icon icon)
  {
    icon = style switch
    {
      IconStyle.Hover => m_iconHover,
      IconStyle.Highlighted => m_iconHigh,
      IconStyle.HighlightedHover => m_iconHighHover,
      IconStyle.Disabled => m_iconDis,
      _ => m_icon,
    };
    return icon is not null;
  }
}
