/*
 * Defines the classic Rhino look for the editor. Colors come from Rhino's paint settings and tab
 * panel colors, or from fixed hex values that switch between dark and light mode. Icons are found
 * by first turning a source object (file URI, language, library or project path, docs entry,
 * diagnostic severity) into a dotted icon id. That id then becomes an SVG resource name in this
 * assembly, encoding theme, size, style and appearance. Missing hover icons are made by tinting
 * the plain or highlighted icon and caching it, and collapsed icons are the default icon dimmed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using Rhino.UI.Internal.TabPanels;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Themes;

public class Theme_RhinoClassic : Theme
{
  /// <summary>
  /// Assembly searched for icon resources; its simple name also prefixes every resource id.
  /// </summary>
  private static readonly Assembly s_assembly = typeof(Theme_RhinoClassic).Assembly;

  /// <summary>
  /// Pixel size for IconSize.Default; Compact uses 16 by 16, and GetIconSize maps any other size to
  /// Size.Empty.
  /// </summary>
  private static readonly Size s_defaultSize = new(24, 24);

  private static readonly Size s_compactSize = new(16, 16);

  /// <summary>
  /// Language families that have their own icon; GetIconId(LanguageSpec) returns an empty id for
  /// any other family.
  /// </summary>
  private static readonly string[] s_langs = ["python", "csharp", "visualbasic", "markdown", "text", "grasshopper"];

  /// <summary>
  /// File extensions, without the dot, that map to rhinocode.files.&lt;ext&gt;; matching is
  /// case-sensitive because Contains uses default string equality.
  /// </summary>
  private static readonly string[] s_files = ["py", "py2", "py3", "cs", "vb", "md", "txt", "gh", "ghx"];

  #region Pre-defined IDs

  // Project Field IDs

  /// <summary>
  /// ID for the Rhino Command Project Path.
  /// </summary>
  public static Guid RhinoCommandsPathId { get; } = new Guid("2F194CFA-FF71-461F-B882-0C5C68A002D2");

  /// <summary>
  /// ID for the Grasshopper Component Project Path.
  /// </summary>
  public static Guid GrasshopperPathId { get; } = new Guid("9A92B0F4-AC5E-4116-A5AF-17C3BA99B5A8");

  /// <summary>
  /// ID for the Grasshopper Component Source Path.
  /// </summary>
  public static Guid GrasshopperComponentSourceId { get; } = new Guid("DC07F7E5-12CB-40D3-8CC3-A0F3D32C73E2");

  /// <summary>
  /// ID for the Grasshopper Component Group Path.
  /// </summary>
  public static Guid GrasshopperComponentGroupId { get; } = new Guid("54B8A584-B746-4854-BE8D-B546B582EA6D");

  #endregion

  public Theme_RhinoClassic() : base("rhino", "Rhino (Classic)") { }

  /// <summary>
  /// Field and tray share the panel background paint color, so both follow Rhino's appearance
  /// settings.
  /// </summary>
  public override Color FieldColor =>
    AppearanceSettings.GetPaintColor(PaintColor.PanelBackground).ToEto();

  public override Color TrayColor =>
    FieldColor;

  public override Color BorderColor =>
    AppearanceSettings.GetPaintColor(PaintColor.NormalBorder).ToEto();

  public override Color PromptFieldColor =>
    TabPanelColors.FrameBackgroundColor;

  public override Color PromptInputColor =>
    AppearanceSettings.GetPaintColor(PaintColor.EditBoxBackground).ToEto();

  public override Color TabColor =>
    TabPanelColors.FrameBackgroundColor;

  /// <summary>
  /// Active tabs are plain white in light mode and use the tab panel background in dark mode.
  /// </summary>
  public override Color ActiveTabColor =>
    ThemeRegistry.IsDark
    ? TabPanelColors.BackgroundColor
    : Colors.White;

  public override Color TextColor =>
    AppearanceSettings.GetPaintColor(PaintColor.TextDisabled).ToEto();

  public override Color ActiveTextColor =>
    AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();

  /// <summary>
  /// Lighter gray on dark backgrounds and darker gray on light ones keep tray text readable.
  /// </summary>
  public override Color TrayTextColor =>
    ThemeRegistry.IsDark
    ? Color.FromGrayscale(0.6f)
    : Color.FromGrayscale(0.4f);

  public override Color MessageTextColor =>
    Colors.White;

  /// <summary>
  /// Message colors parse a hex RGB string on every access; dark mode takes the first value, light
  /// mode the second.
  /// </summary>
  public override Color MessageOkColor =>
    ThemeRegistry.IsDark
    ? Color.FromRgb(Convert.ToInt32("8EC400", 16))
    : Color.FromRgb(Convert.ToInt32("A5CE00", 16));

  public override Color MessageErrorColor =>
    ThemeRegistry.IsDark
    ? Color.FromRgb(Convert.ToInt32("F41D09", 16))
    : Color.FromRgb(Convert.ToInt32("FF5545", 16));

  public override Color MessageWarningColor =>
    ThemeRegistry.IsDark
    ? Color.FromRgb(Convert.ToInt32("EC9500", 16))
    : Color.FromRgb(Convert.ToInt32("FFAB00", 16));

  public override Color MessageInfoColor =>
    ThemeRegistry.IsDark
    ? Color.FromRgb(Convert.ToInt32("3184EE", 16))
    : Color.FromRgb(Convert.ToInt32("58AEFF", 16));

  /// <summary>
  /// Restore, play and debug messages reuse the OK, tray and warning colors instead of defining
  /// their own.
  /// </summary>
  public override Color MessageRestoreColor =>
    MessageOkColor;

  public override Color MessagePlayColor =>
    TrayColor;

  public override Color MessageDebugColor =>
    MessageWarningColor;

  public override Color MessageProfileColor =>
    ThemeRegistry.IsDark
    ? Color.FromRgb(Convert.ToInt32("5A31ED", 16))
    : Color.FromRgb(Convert.ToInt32("7259FF", 16));

  public override Color TerminalBackgroundColor =>
    ThemeRegistry.IsDark
    ? Colors.Black
    : Colors.White;

  /// <summary>
  /// Builds a resource for this theme with the requested style and size plus the current dark or
  /// light appearance, then loads it from this assembly. If that fails for a hover style, the
  /// non-hover counterpart (Hover to Default, HighlightedHover to Highlighted) is loaded. It is
  /// filled with the mouse-over border color and cached under the hover resource, so the next
  /// lookup finds it. Any other failure returns false.
  /// </summary>
  public override bool TryGetIcon(string id, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Default) {
    var resource = new RhinoIconResource(id) {
      ThemeId = Id,
      Style = iconStyle,
      Appearance = ThemeRegistry.IsDark
        ? Appearance.Dark
        : Appearance.Light,
      Size = iconSize
    };
    if (!TryGetIcon(this, resource, out icon, s_assembly)) {
      if ((iconStyle == IconStyle.Hover) || (iconStyle == IconStyle.HighlightedHover)) {
        var nonStyledResource = new RhinoIconResource(resource) {
          Style = iconStyle == IconStyle.Hover
            ? IconStyle.Default
            : IconStyle.Highlighted
        };
        if (TryGetIcon(this, nonStyledResource, out icon, s_assembly)) {
          icon = icon.FillIcon(AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlBorder).ToEto());
          CacheIcon(resource, icon);
          return true;
        }
      }

      return false;
    }

    return true;
  }

  /// <summary>
  /// Each overload maps its source to an icon id and loads it through TryGetIconById; these default
  /// to Compact size, while the id overload defaults to Default.
  /// </summary>
  public override bool TryGetIcon(Uri uri, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) =>
    TryGetIconById(GetIconId(uri), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(LanguageSpec langSpec, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) =>
    TryGetIconById(GetIconId(langSpec), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(ILibrary library, ILibraryPath path, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) =>
    TryGetIconById(GetIconId(library, path), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(Rhino.Runtime.Code.Platform.IProject project, Rhino.Runtime.Code.Platform.ProjectPath path, out Icon icon,
    IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) =>
    TryGetIconById(GetIconId(project, path), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(Rhino.Runtime.Code.Editing.EditorLibrary library, Rhino.Runtime.Code.Editing.EditorLibraryPath path, out Icon icon,
    IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) =>
    TryGetIconById(GetIconId(library, path), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(Rhino.Runtime.Code.Editing.EditorLibrary library, Rhino.Runtime.Code.Editing.EditorLibraryEntry entry, out Icon icon,
    IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) =>
    TryGetIconById(GetIconId(library, entry), out icon, iconStyle, iconSize);

  public override bool TryGetIcon(Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity severity, out Icon icon,
    IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) =>
    TryGetIconById(GetIconId(severity), out icon, iconStyle, iconSize);

  /// <summary>
  /// An extension of ".py" becomes "py" once dots are removed and gives rhinocode.files.py; a null
  /// URI or an unlisted extension gives an empty id.
  /// </summary>
  public override string GetIconId(Uri uri) {
    if (uri is null)
      return string.Empty;

    var fileExt = uri.GetEndpointExt().Replace(".", string.Empty);
    if (s_files.Contains(fileExt))
      return "rhinocode.files." + fileExt;
    return string.Empty;
  }

  /// <summary>
  /// Grasshopper gets a generic id when its implementation equals that of LanguageSpec.Any,
  /// otherwise rhinocode.languages.&lt;implementation&gt;.grasshopper. For the other listed
  /// families, the ironpython implementation gets its own id; the rest use the family, so csharp
  /// gives rhinocode.languages.csharp.
  /// </summary>
  public override string GetIconId(LanguageSpec langSpec) {
    if (s_langs.Contains(langSpec.Taxon.Family)) {
      if (langSpec.Taxon.Family == "grasshopper") {
        return langSpec.Taxon.Implementation == LanguageSpec.Any.Taxon.Implementation
          ? "rhinocode.languages.grasshopper"
          : "rhinocode.languages." + langSpec.Taxon.Implementation + ".grasshopper";
      }

      return langSpec.Taxon.Implementation == "ironpython"
        ? "rhinocode.languages.ironpython"
        : "rhinocode.languages." + langSpec.Taxon.Family;
    }

    return string.Empty;
  }

  /// <summary>
  /// Checks run in order: any-language folder, any-file data folder, Grasshopper folder, the path's
  /// URI extension, then its language. A URI with an unlisted extension returns empty without
  /// falling back to the language.
  /// </summary>
  public override string GetIconId(ILibrary library, ILibraryPath path) {
    if (path.LanguageSpec == LanguageSpec.Any)
      return "rhinocode.editor.browsers.folder";
    if (path.LanguageSpec == LanguageSpec.AnyFile)
      return "rhinocode.editor.browsers.folder.data";
    if (path.LanguageSpec.Taxon.Family == "grasshopper")
      return "rhinocode.editor.browsers.folder.gh";

    var pathUri = path.Uri;
    if (pathUri is not null)
      return GetIconId(pathUri);

    return GetIconId(path.LanguageSpec);
  }

  /// <summary>
  /// Known project path ids come first; any other path is cast to the library interfaces, which
  /// requires project and path to implement them.
  /// </summary>
  public override string GetIconId(Rhino.Runtime.Code.Platform.IProject project, Rhino.Runtime.Code.Platform.ProjectPath path) {
    if (path.Id == RhinoCommandsPathId)
      return "rhinocode.editor.browsers.folder.command";
    if (path.Id == GrasshopperPathId)
      return "rhinocode.editor.browsers.folder.gh";
    if (path.Id == GrasshopperComponentSourceId)
      return "rhinocode.editor.browsers.folder.gh";
    if (path.Id == GrasshopperComponentGroupId)
      return "rhinocode.editor.browsers.folder.ghpanel";

    return GetIconId((ILibrary)project, (ILibraryPath)path);
  }

  public override string GetIconId(Rhino.Runtime.Code.Editing.EditorLibrary library, Rhino.Runtime.Code.Editing.EditorLibraryPath path) =>
    GetIconId(library, path.Kind, path.Attributes);

  public override string GetIconId(Rhino.Runtime.Code.Editing.EditorLibrary library, Rhino.Runtime.Code.Editing.EditorLibraryEntry entry) =>
    GetIconId(library, entry.Kind, entry.Attributes);

  /// <summary>
  /// The kind's enum name is lower-cased and .static is appended when the Static flag is set,
  /// giving rhinocode.docs.&lt;kind&gt; or rhinocode.docs.&lt;kind&gt;.static.
  /// </summary>
  private string GetIconId(Rhino.Runtime.Code.Editing.EditorLibrary library, Rhino.Runtime.Code.Editing.EditorLibraryKind kind, Rhino.Runtime.Code.Editing.EditorLibraryAttribute attributes) {
    var kindName = kind.ToString().ToLower();
    return attributes.HasFlag(Rhino.Runtime.Code.Editing.EditorLibraryAttribute.Static) ? "rhinocode.docs." + kindName + ".static" : "rhinocode.docs." + kindName;
  }

  /// <summary>
  /// Appends the severity's enum name, lower-cased.
  /// </summary>
  public override string GetIconId(Rhino.Runtime.Code.Diagnostics.DiagnosticSeverity severity) =>
    "rhinocode.diagnostics." + severity.ToString().ToLower();


  public override Size GetIconSize(IconSize iconSize) =>
    iconSize switch {
      IconSize.Compact => s_compactSize,
      IconSize.Default => s_defaultSize,
      _ => Size.Empty
    };

  /// <summary>
  /// Collapsed is never looked up as a style of its own: the Default icon is loaded and dimmed, so
  /// this path needs no collapsed resource.
  /// </summary>
  private bool TryGetIconById(string id, out Icon icon, IconStyle iconStyle = IconStyle.Default, IconSize iconSize = IconSize.Compact) {
    var isCollapsed = iconStyle == IconStyle.Collapsed;
    var style = isCollapsed ? IconStyle.Default : iconStyle;
    if (TryGetIcon(id, out icon, style, iconSize)) {
      if (isCollapsed)
        icon = icon.DimIcon();
      return true;
    }

    return false;
  }

  private class RhinoIconResource : IconResource
  {
    /// <summary>
    /// Suffixes are appended in a fixed order: size, highlighted, collapsed, darkmode, hover. For
    /// example, ThemeId "rhino", base id rhinocode.files.py, Compact, Hover, dark gives
    /// rhino.rhinocode_files_py_compact_darkmode_hover.svg. An empty ThemeId uses "default".
    /// </summary>
    public override string Id {
      get {
        var themeId = "default";
        if (!string.IsNullOrEmpty(ThemeId))
          themeId = ThemeId;

        var baseId = _baseId.Replace(".", "_");
        var id = themeId + "." + baseId;

        id = Size switch {
          IconSize.Compact => id + "_compact",
          IconSize.Menu => id + "_menu",
          _ => id
        };

        id = Style == IconStyle.Highlighted || Style == IconStyle.HighlightedHover ? id + "_highlighted" : id;
        id = Style == IconStyle.Collapsed ? id + "_collapsed" : id;
        id = Appearance == Appearance.Dark ? id + "_darkmode" : id;

        id = Style == IconStyle.Hover || Style == IconStyle.HighlightedHover ? id + "_hover" : id;

        return id + ".svg";
      }
    }

    public RhinoIconResource(string id) : base(id) { }

    public RhinoIconResource(IconResource icon) : base(icon) { }

    /// <summary>
    /// Prefixes Id with the assembly's simple name and ".Themes.", giving
    /// &lt;assembly&gt;.Themes.&lt;Id&gt;.
    /// </summary>
    public override string GetResourceId() =>
      s_assembly.GetName().Name + ".Themes." + Id;
  }
}
