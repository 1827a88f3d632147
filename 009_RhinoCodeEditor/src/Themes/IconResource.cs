using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;

namespace RhinoCodeEditor.Themes;

#pragma warning disable IDE0011 // Add braces
#pragma warning disable IDE0090 // Use 'new(...)'

/// <summary>
/// Builds theme-qualified resource file ids. The id is computed once at construction, so the
/// properties used by CreateId must all be set before it.
/// </summary>
public abstract class IconResource
{
  /// <summary>
  /// The base resource id.
  /// </summary>
  protected readonly string m_baseId;

  public abstract string GetResourceId();

  #region Properties

  /// <summary>
  /// The id of this resource.
  /// </summary>
  public string Id { get; }

  /// <summary>
  /// The theme id to load this resource from.
  /// </summary>
  public string ThemeId { get; }

  /// <summary>
  /// The style of this resource.
  /// </summary>
  public IconStyle Style { get; }

  /// <summary>
  /// The size of this resource.
  /// </summary>
  public IconSize Size { get; } = IconSize.Default;

  /// <summary>
  /// The appearance of this resource.
  /// </summary>
  public Appearance Appearance { get; }

  /// <summary>
  /// The frame of this resource.
  /// </summary>
  public int Frame { get; } = -1;

  #endregion

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="IconResource" /> class.
  /// </summary>
  public IconResource(
    string id,
    string? themeId = null,
    IconStyle style = IconStyle.Default,
    IconSize size = IconSize.Default,
    Appearance appearance = Appearance.Light,
    int frame = -1)
  {
    m_baseId = id ?? string.Empty;

    ThemeId = themeId ?? string.Empty;
    Style = style;
    Size = size;
    Appearance = appearance;
    Frame = frame;
    // CreateId is virtual and runs here in the base constructor, before any subclass constructor
    // body has run.
    Id = CreateId();
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="IconResource" /> class.
  /// </summary>
  /// <param name="icon">The icon to clone.</param>
  public IconResource(IconResource icon)
  {
    m_baseId = icon.m_baseId;
    ThemeId = icon.ThemeId;
    Style = icon.Style;
    Size = icon.Size;
    Appearance = icon.Appearance;
    Frame = icon.Frame;
    Id = CreateId();
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="IconResource" /> class.
  /// </summary>
  /// <param name="id">The id of this resource.</param>
  /// <param name="icon">The icon to clone.</param>
  public IconResource(string id, IconResource icon)
    : this(icon)
  {
    // The base id is replaced after cloning, so Id is computed again from the new base id.
    m_baseId = id;
    Id = CreateId();
  }

  #endregion

  #region Methods

  /// <summary>
  /// Creates the id of this resource.
  /// </summary>
  protected virtual string CreateId()
  {
    // An empty theme id falls back to "default".
    string themeId = "default";

    if (!string.IsNullOrEmpty(ThemeId))
    {
      themeId = ThemeId;
    }

    // Suffixes follow a fixed order: size, highlight, collapsed, dark, hover, frame. For example,
    // theme "t", base "run", Menu size, HighlightedHover style, Dark appearance and frame 2 gives
    // "t.run.menu.highlighted.dark.hover.frame2.svg".
    string id = themeId + '.' + m_baseId;

    id = Size == IconSize.Compact ? id + ".compact" : id;
    id = Size == IconSize.Menu ? id + ".menu" : id;
    id = Style == IconStyle.Highlighted || Style == IconStyle.HighlightedHover ?
      id + ".highlighted" : id;
    id = Style == IconStyle.Collapsed ? id + ".collapsed" : id;
    id = Appearance == Appearance.Dark ? id + ".dark" : id;
    id = Style == IconStyle.Hover || Style == IconStyle.HighlightedHover ?
      id + ".hover" : id;

    // A negative frame means the icon has no animation frames, so no frame suffix is added.
    if (Frame >= 0)
    {
      id = $"{id}.frame{Frame}";
    }

    return id + ".svg";
  }

  #endregion
}
