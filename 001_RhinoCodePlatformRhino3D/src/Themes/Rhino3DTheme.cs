/*
 * Supplies the code editor's colors and SVG icons so they follow Rhino's appearance settings and
 * dark or light mode. Most colors are read from Rhino paint or tab panel colors on every access,
 * and the rest pick one of two fixed values depending on IsDark. Each icon lookup first turns its
 * subject (a URI, language, library or project path, editor library item or diagnostic severity)
 * into an icon id string, then goes through the id-plus-size overload. That overload builds a
 * RhinoIconResource, whose name encodes theme, size, style and appearance, and hands it to a
 * static loader that checks the cache and then reads the embedded SVG from this assembly. The
 * constructor subscribes to Rhino theme changes so the base theme is notified.
 */
using System.Reflection;
using Eto.Drawing;
using Rhino.ApplicationSettings;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using Rhino.UI.Internal.TabPanels;
using RhinoCodeEditor.Extensions;

namespace RhinoCodePlatform.Rhino3D.Themes;

/// <summary>
/// Implements an <see cref="RhinoCodeEditor.Themes.Theme"/> for the Rhino 3D theme.
/// </summary>
sealed class Rhino3DTheme : RhinoCodeEditor.Themes.Theme
{
  #region Public Properties

  /// <summary>
  /// The color is looked up in Rhino's appearance settings on every read, so a changed setting
  /// shows up without rebuilding the theme; TrayColor below just mirrors it.
  /// </summary>
  public override Eto.Drawing.Color FieldColor => AppearanceSettings.GetPaintColor(PaintColor.PanelBackground).ToEto();

  public override Eto.Drawing.Color TrayColor => FieldColor;

  public override Eto.Drawing.Color BorderColor => AppearanceSettings.GetPaintColor(PaintColor.NormalBorder).ToEto();

  public override Eto.Drawing.Color PromptFieldColor => TabPanelColors.FrameBackgroundColor;

  public override Eto.Drawing.Color PromptInputColor => AppearanceSettings.GetPaintColor(PaintColor.BarTextFieldBackground).ToEto();

  public override Eto.Drawing.Color PromptInputGroupTextColor => AppearanceSettings.GetPaintColor(PaintColor.TextDisabled).ToEto();

  public override Eto.Drawing.Color PromptInputGroupColor
  {
    get
    {
      var bg = TabPanelColors.FrameBackgroundColor;
      var hsl = bg.ToHSL();
      // The frame color is nudged toward the middle by 0.05 lightness, brighter in dark mode and
      // darker in light mode; for example a dark frame with L = 0.20 yields L = 0.25.
      hsl.L += IsDark ? +0.05f : -0.05f;
      return hsl.ToColor();
    }
  }

  public override Eto.Drawing.Color TabColor => TabPanelColors.FrameBackgroundColor;

  public override Eto.Drawing.Color ActiveTabColor => IsDark ? TabPanelColors.BackgroundColor : Colors.White;

  public override Eto.Drawing.Color TextColor => AppearanceSettings.GetPaintColor(PaintColor.TextDisabled).ToEto();

  public override Eto.Drawing.Color ActiveTextColor => AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();

  /// <summary>
  /// Fixed grayscale values rather than a Rhino setting, so the tray text ignores custom paint
  /// colors.
  /// </summary>
  public override Eto.Drawing.Color TrayTextColor => IsDark ? Eto.Drawing.Color.FromGrayscale(0.6f) : Eto.Drawing.Color.FromGrayscale(0.4f);

  public override Eto.Drawing.Color MessageTextColor => Colors.White;

  /// <summary>
  /// Each mode has its own fixed color, given as a hex RGB string parsed with base 16 into the
  /// integer that FromRgb takes.
  /// </summary>
  public override Eto.Drawing.Color MessageOkColor => IsDark ? Eto.Drawing.Color.FromRgb(Convert.ToInt32("74A300", 16)) : Eto.Drawing.Color.FromRgb(Convert.ToInt32("82B502", 16));

  public override Eto.Drawing.Color MessageErrorColor => IsDark ? Eto.Drawing.Color.FromRgb(Convert.ToInt32("F41D09", 16)) : Eto.Drawing.Color.FromRgb(Convert.ToInt32("FF5343", 16));

  public override Eto.Drawing.Color MessageWarningColor => IsDark ? Eto.Drawing.Color.FromRgb(Convert.ToInt32("F67500", 16)) : Eto.Drawing.Color.FromRgb(Convert.ToInt32("ED9B00", 16));

  public override Eto.Drawing.Color MessageInfoColor => IsDark ? Eto.Drawing.Color.FromRgb(Convert.ToInt32("3184EE", 16)) : Eto.Drawing.Color.FromRgb(Convert.ToInt32("44A4FF", 16));

  /// <summary>
  /// Restore, play and debug reuse other message colors, so changing MessageOkColor or
  /// MessageWarningColor also changes them.
  /// </summary>
  public override Eto.Drawing.Color MessageRestoreColor => MessageOkColor;

  public override Eto.Drawing.Color MessagePlayColor => MessageOkColor;

  public override Eto.Drawing.Color MessageDebugColor => MessageWarningColor;

  public override Eto.Drawing.Color MessageProfileColor => IsDark ? Eto.Drawing.Color.FromRgb(Convert.ToInt32("5A31ED", 16)) : Eto.Drawing.Color.FromRgb(Convert.ToInt32("7259FF", 16));

  public override Eto.Drawing.Color TerminalBackgroundColor => IsDark ? Colors.Black : Colors.White;

  public override Eto.Drawing.Color TerminalErrorColor => MessageErrorColor;

  public override Eto.Drawing.Color EditorErrorMessage => Colors.White;

  /// <summary>
  /// Holds the same pair of values as MessageErrorColor but written out separately, so editing one
  /// leaves the other as it is.
  /// </summary>
  public override Eto.Drawing.Color EditorErrorMarker => IsDark ? Eto.Drawing.Color.FromRgb(Convert.ToInt32("F41D09", 16)) : Eto.Drawing.Color.FromRgb(Convert.ToInt32("FF5343", 16));

  public override Eto.Drawing.Color EditorErrorLine => IsDark ? Eto.Drawing.Color.FromRgb(Convert.ToInt32("930000", 16)) : Eto.Drawing.Color.FromRgb(Convert.ToInt32("FFF3F3", 16));

  #endregion Public Properties

  #region Public Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="Rhino3DTheme"/> class.
  /// </summary>
  public Rhino3DTheme()
    : base("rhino", "Rhino (Classic)")
  {
    // Forwards every Rhino theme change to OnThemeChanged; the colors are computed on each read,
    // so listeners see the new values the next time they ask.
    ThemeSettings.ThemeChanged += (s, e) =>
    {
      OnThemeChanged();
    };
  }

  #endregion Public Constructors

  #region Public Methods

  /// <summary>
  /// The only overload without a render size that defaults to IconSize.Default; it derives the
  /// pixel size from iconSize through GetIconSize, so Default gives 24x24 and Compact or Menu give
  /// 16x16.
  /// </summary>
  public override bool TryGetIcon(string id, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Default)
    => TryGetIcon(id, GetIconSize(iconSize), out icon, iconStyle, iconSize);

  /// <summary>
  /// The subject-based overloads without a render size turn their subject into an id and route
  /// through the string overload above, which supplies the render size.
  /// </summary>
  public override bool TryGetIcon(Uri uri, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(uri), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(LanguageSpec langSpec, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(langSpec), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(ILibrary library, ILibraryPath path, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(library, path), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(Rhino.Runtime.Code.Platform.IProject project, Rhino.Runtime.Code.Platform.ProjectPath path, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(project, path), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(library, path), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(library, entry), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(DiagnosticSeverity severity, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(severity), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(string id, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
  {
    // Collapsed icons have no resource of their own except at menu size; they load the
    // Default-style resource and dim it. For example Collapsed with Compact loads the plain
    // compact resource, while Collapsed with Menu looks for a "_collapsed" menu resource.
    bool isCollapsedStyle = iconStyle == RhinoCodeEditor.Themes.IconStyle.Collapsed && iconSize != RhinoCodeEditor.Themes.IconSize.Menu;
    var iconStyle2 = isCollapsedStyle ? RhinoCodeEditor.Themes.IconStyle.Default : iconStyle;
    // Both the theme Id and the current appearance go into the resource, so dark and light
    // variants resolve to different resource names.
    var iconResource = new RhinoIconResource(id, Id, iconStyle2, iconSize, IsDark ? Rhino.Runtime.Code.Display.Appearance.Dark : Rhino.Runtime.Code.Display.Appearance.Light);

    if (TryGetIcon(s_assembly, iconResource, renderSize, out icon))
    {
      if (isCollapsedStyle)
      {
        // Dimming runs on every hit, because the loader cached the undimmed Default-style icon
        // under the Default-style resource.
        icon = icon.DimIcon();
      }

      return true;
    }

    // Fallback when no dedicated Hover or Hot resource exists: Hover borrows the Default icon and
    // Hot borrows the Highlighted one. The result is filled with Rhino's mouse-over border color
    // and cached under the original Hover or Hot resource, so later lookups hit the cache in the
    // static loader.
    if (iconStyle is RhinoCodeEditor.Themes.IconStyle.Hover or RhinoCodeEditor.Themes.IconStyle.Hot)
    {
      iconStyle2 = iconStyle is RhinoCodeEditor.Themes.IconStyle.Hover ? RhinoCodeEditor.Themes.IconStyle.Default : RhinoCodeEditor.Themes.IconStyle.Highlighted;
      var iconResourceDefault = new RhinoIconResource(id, Id, iconStyle2, iconSize, IsDark ? Rhino.Runtime.Code.Display.Appearance.Dark : Rhino.Runtime.Code.Display.Appearance.Light);

      if (TryGetIcon(s_assembly, iconResourceDefault, renderSize, out icon))
      {
        icon = icon.FillIcon(AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlBorder).ToEto());
        CacheIcon(iconResource, icon);
        return true;
      }
    }

    // Reached when neither lookup succeeds; icon is then null, because the static loader sets it
    // to null before it tries anything.
    return false;
  }

  /// <summary>
  /// The overloads with a render size map their subject to an id in the same way, then keep the
  /// caller's size.
  /// </summary>
  public override bool TryGetIcon(Uri uri, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(uri), renderSize, out icon, iconStyle, iconSize);

  public override bool TryGetIcon(LanguageSpec langSpec, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(langSpec), renderSize, out icon, iconStyle, iconSize);

  public override bool TryGetIcon(ILibrary library, ILibraryPath path, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(library, path), renderSize, out icon, iconStyle, iconSize);

  public override bool TryGetIcon(Rhino.Runtime.Code.Platform.IProject project, Rhino.Runtime.Code.Platform.ProjectPath path, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(project, path), renderSize, out icon, iconStyle, iconSize);

  public override bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(library, path), renderSize, out icon, iconStyle, iconSize);

  public override bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(library, entry), renderSize, out icon, iconStyle, iconSize);

  public override bool TryGetIcon(DiagnosticSeverity severity, Eto.Drawing.Size renderSize, out Eto.Drawing.Icon icon, RhinoCodeEditor.Themes.IconStyle iconStyle = RhinoCodeEditor.Themes.IconStyle.Default, RhinoCodeEditor.Themes.IconSize iconSize = RhinoCodeEditor.Themes.IconSize.Compact)
    => TryGetIcon(GetIconId(severity), renderSize, out icon, iconStyle, iconSize);

  public override string GetIconId(Uri uri)
  {
    // A null URI and an unknown extension both yield an empty id, which then names no existing
    // resource.
    if (uri is null)
      return string.Empty;

    // The extension loses every dot, so ".py" becomes "py" and maps to "files.py". The match
    // against s_files is case-sensitive, so "PY" finds no icon.
    var ext = uri.GetEndpointExt().Replace(".", string.Empty);
    if (s_files.Contains(ext))
      return $"files." + ext;

    return string.Empty;
  }

  public override string GetIconId(LanguageSpec langSpec)
  {
    // Languages whose family is not in s_langs get an empty id.
    if (s_langs.Contains(langSpec.Taxon.Family))
    {
      if (langSpec.Taxon.Family == "grasshopper")
      {
        // A Grasshopper spec with a specific implementation, such as "csharp", maps to
        // "languages.csharp.grasshopper"; the wildcard implementation maps to
        // "languages.grasshopper".
        if (langSpec.Taxon.Implementation != LanguageSpec.Any.Taxon.Implementation)
          return $"languages." + langSpec.Taxon.Implementation + ".grasshopper";
        else
          return $"languages.grasshopper";
      }

      // Detect IronPython2 language spec which is using the same language plugin as text.
      if (langSpec.Taxon.Implementation == "ironpython" ||
         (langSpec.Taxon.Family == "python" && langSpec.Version.Major == 2))
      {
        // A Python spec with major version 2, or any spec whose implementation is "ironpython",
        // gets the IronPython icon in place of the plain family icon.
        return $"languages.ironpython";
      }

      return $"languages." + langSpec.Taxon.Family;
    }

    return string.Empty;
  }

  public override string GetIconId(Rhino.Runtime.Code.ILibrary library, ILibraryPath path)
  {
    // The wildcard language spec marks a plain folder, and a Grasshopper spec marks a Grasshopper
    // folder; both are tested before URI or language.
    if (path.LanguageSpec == LanguageSpec.Any)
      return "editor.browsers.folder";

    if (path.LanguageSpec.Taxon.Family == "grasshopper")
      return "editor.browsers.folder.gh";

    // When a URI is present only its extension decides the icon; an unknown extension gives an
    // empty id even when the language spec would have matched.
    if (path.Uri is Uri uri)
      return GetIconId(uri);
    else
      return GetIconId(path.LanguageSpec);
  }

  public override string GetIconId(Rhino.Runtime.Code.Platform.IProject project, Rhino.Runtime.Code.Platform.ProjectPath path)
  {
    // Known project path ids get fixed folder icons. Any other path falls through to the library
    // overload, and the casts there throw InvalidCastException when project is not an ILibrary or
    // path is not an ILibraryPath.
    if (path.Id == RhinoCommandsPathId)
      return "editor.browsers.folder.command";

    if (path.Id == GrasshopperPathId)
      return "editor.browsers.folder.gh";

    if (path.Id == GrasshopperComponentSourceId)
      return "editor.browsers.folder.gh";

    if (path.Id == GrasshopperComponentGroupId)
      return "editor.browsers.folder.ghpanel";

    return GetIconId((ILibrary)project, (ILibraryPath)path);
  }

  /// <summary>
  /// Editor library paths and entries both map through the private helper from their kind and
  /// attributes.
  /// </summary>
  public override string GetIconId(EditorLibrary library, EditorLibraryPath path) => GetIconId(library, path.Kind, path.Attributes);

  public override string GetIconId(EditorLibrary library, EditorLibraryEntry entry) => GetIconId(library, entry.Kind, entry.Attributes);

  /// <summary>
  /// The severity name is lowercased, so Error becomes "diagnostics.error".
  /// </summary>
  public override string GetIconId(DiagnosticSeverity severity) => "diagnostics." + severity.ToString().ToLower();

  /// <summary>
  /// Compact and Menu share the 16x16 size, and any size not listed gives Size.Empty.
  /// </summary>
  public override Eto.Drawing.Size GetIconSize(RhinoCodeEditor.Themes.IconSize iconSize) => iconSize switch
  {
    RhinoCodeEditor.Themes.IconSize.Compact or RhinoCodeEditor.Themes.IconSize.Menu => s_compactSize,
    RhinoCodeEditor.Themes.IconSize.Default => s_defaultSize,
    _ => Size.Empty
  };

  #endregion Public Methods

  #region Private Static Methods

  static bool TryGetIcon(Assembly assembly, RhinoCodeEditor.Themes.IconResource iconResource, Eto.Drawing.Size size, out Eto.Drawing.Icon icon)
  {
    icon = null;
    // The cache is checked before the SVG is loaded again, so each resource name is rendered once
    // at the size of the first request.
    if (TryGetCachedIcon(iconResource, out var cachedIcon))
    {
      icon = cachedIcon;
      return true;
    }

    // A null result means no embedded SVG could be loaded under that name. Misses are not cached,
    // so they are tried again on each call.
    var iconToReturn = RhinoCodeEditor.Themes.SVGIcons.FromSVGResource(iconResource.GetResourceId(), size.Width, size.Height, assembly);
    if (iconToReturn is not null)
    {
      CacheIcon(iconResource, iconToReturn);
      icon = iconToReturn;
      return true;
    }

    return false;
  }

  #endregion Private Static Methods

  #region Private Methods

  string GetIconId(EditorLibrary library, EditorLibraryKind kind, EditorLibraryAttribute attributes)
  {
    // The kind's enum name is lowercased, and ".static" is added when the Static flag is set; for
    // example a static kind named Module yields "docs.module.static".
    var k = kind.ToString().ToLower();
    if (attributes.HasFlag(EditorLibraryAttribute.Static))
      return "docs." + k + ".static";
    else
      return "docs." + k;
  }

  #endregion

  #region Private Data

  /// <summary>
  /// This assembly is both the source of the embedded SVG resources and the name prefix in
  /// GetResourceId.
  /// </summary>
  static readonly Assembly s_assembly = typeof(Rhino3DTheme).Assembly;
  static readonly Eto.Drawing.Size s_defaultSize = new Eto.Drawing.Size(24, 24);
  static readonly Eto.Drawing.Size s_compactSize = new Eto.Drawing.Size(16, 16);

  /// <summary>
  /// Gets the project path id for a command project.
  /// </summary>
  public static Guid RhinoCommandsPathId { get; } = new Guid("2F194CFA-FF71-461F-B882-0C5C68A002D2");

  /// <summary>
  /// Gets the project path id for a Grasshopper project.
  /// </summary>
  public static Guid GrasshopperPathId { get; } = new Guid("9A92B0F4-AC5E-4116-A5AF-17C3BA99B5A8");

  /// <summary>
  /// Gets the project path id for "Components" Grasshopper project path.
  /// </summary>
  public static Guid GrasshopperComponentSourceId { get; } = new Guid("DC07F7E5-12CB-40D3-8CC3-A0F3D32C73E2");

  /// <summary>
  /// Gets the project path id for "Component groups" Grasshopper project path.
  /// </summary>
  public static Guid GrasshopperComponentGroupId { get; } = new Guid("54B8A584-B746-4854-BE8D-B546B582EA6D");

  /// <summary>
  /// List of registered language under this theme.
  /// </summary>
  static readonly string[] s_langs =
  [
    "python",
    "csharp",
    "visualbasic",
    "markdown",
    "text",
    "json",
    "grasshopper"
  ];

  /// <summary>
  /// List of registered file types under this theme.
  /// </summary>
  static readonly string[] s_files =
  [
    "py",
    "py2",
    "py3",
    "cs",
    "vb",
    "md",
    "txt",
    "json",
    "gh",
    "ghx"
  ];

  #endregion Private Data

  #region RhinoIconResource

  /// <summary>
  /// The icon resource for the Eto-UI theme.
  /// </summary>
  private class RhinoIconResource(
    string id,
    string? themeId = null,
    RhinoCodeEditor.Themes.IconStyle style = RhinoCodeEditor.Themes.IconStyle.Default,
    RhinoCodeEditor.Themes.IconSize size = RhinoCodeEditor.Themes.IconSize.Default,
    Rhino.Runtime.Code.Display.Appearance appearance = Rhino.Runtime.Code.Display.Appearance.Light)
    : RhinoCodeEditor.Themes.IconResource(id, themeId, style, size, appearance)
  {
    /// <summary>
    /// The full manifest resource name is this assembly's name, then ".Themes.", then the file name
    /// that Id holds.
    /// </summary>
    public override string GetResourceId()
    {
      return $"{s_assembly.GetName().Name}.Themes.{Id}";
    }

    protected override string CreateId()
    {
      // With no theme id the prefix falls back to "default".
      var tId = "default";
      if (!string.IsNullOrEmpty(ThemeId))
        tId = ThemeId;

      // Dots in the base id become underscores, so the only dot between the theme prefix and the
      // name is the one added here; "files.py" becomes "files_py".
      var name = m_baseId.Replace(".", "_");
      var rID = tId + "." + name;

      // Default size adds no suffix, Compact adds "_compact" and Menu adds "_menu".
      if (Size == RhinoCodeEditor.Themes.IconSize.Compact)
        rID += "_compact";

      if (Size == RhinoCodeEditor.Themes.IconSize.Menu)
        rID += "_menu";

      // The suffixes are appended in a fixed order: highlighted, collapsed, hover, then darkmode,
      // and Hot adds both highlighted and hover. For example theme "rhino", id "files.py",
      // Compact, Hot and Dark yields "rhino.files_py_compact_highlighted_hover_darkmode.svg", so
      // resource files must be named in this same order.
      rID = Style == RhinoCodeEditor.Themes.IconStyle.Highlighted || Style == RhinoCodeEditor.Themes.IconStyle.Hot ? rID + "_highlighted" : rID;
      rID = Style == RhinoCodeEditor.Themes.IconStyle.Collapsed ? rID + "_collapsed" : rID;
      rID = Style == RhinoCodeEditor.Themes.IconStyle.Hover || Style == RhinoCodeEditor.Themes.IconStyle.Hot ? rID + "_hover" : rID;
      rID = Appearance == Rhino.Runtime.Code.Display.Appearance.Dark ? rID + "_darkmode" : rID;

      return rID + ".svg";
    }
  }

  #endregion
}
