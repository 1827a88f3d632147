using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Eto.Drawing;
using Eto.Forms;

using Rhino.ApplicationSettings;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using Rhino.UI.Internal.TabPanels;

using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Extensions;

using RhinoCodePlatform.Projects;

namespace RhinoCodePlatform.Themes;

/// <summary>
/// The default theme for the platform in Rhinoceros 3D.
/// </summary>
public sealed class Rhino3DTheme : RhinoCodeEditor.Themes.Theme
{
    #region Constructors

    /// <summary>
    /// Initializes a new <see cref="Rhino3DTheme"/> instance.
    /// </summary>
    public Rhino3DTheme()
      : base("rhino", "Rhino (Classic)")
    {
      // A theme change runs OnThemeChanged, which recreates the shared text box so that entry
      // field colors follow the new light or dark setting.
      ThemeSettings.ThemeChanged += (_, _) => OnThemeChanged();
    }

    #endregion

    #region Properties

    /// <inheritdoc/>
    public override Color FieldColor => Rhino.UI.EtoExtensions.ToEto(AppearanceSettings.GetPaintColor(PaintColor.PanelBackground));

    /// <inheritdoc/>
    public override Color TrayColor => FieldColor;

    /// <inheritdoc/>
    public override Color BorderColor => Rhino.UI.EtoExtensions.ToEto(AppearanceSettings.GetPaintColor(PaintColor.NormalBorder));

    /// <inheritdoc/>
    public override Color PromptFieldColor => TabPanelColors.FrameBackgroundColor;

    /// <inheritdoc/>
    public override Color PromptInputColor => Rhino.UI.EtoExtensions.ToEto(AppearanceSettings.GetPaintColor(PaintColor.EditLightFill));

    /// <inheritdoc/>
    public override Color PromptInputGroupTextColor => Rhino.UI.EtoExtensions.ToEto(AppearanceSettings.GetPaintColor(PaintColor.TextDisabled));

    /// <inheritdoc/>
    public override Color PromptInputGroupColor
    {
      get
      {
        // The group color is derived from the frame background: lightness rises by 0.05 in dark
        // mode and falls by 0.05 in light mode, so the group stands out from the frame either way.
        Color c = TabPanelColors.FrameBackgroundColor;
        ColorHSL hsl = c.ToHSL();
        hsl.L += IsDark ? 0.05f : -0.05f;
        return hsl.ToColor();
      }
    }

    /// <inheritdoc/>
    public override Color EntryFieldColor
    {
      get
      {
        // On Mac the entry field uses fixed light and dark colors instead of the text box
        // background.
        if (TargetOS.Mac == RhinoCode.TargetOS)
        {
          if (!IsDark)
            return Color.FromRgb(Convert.ToInt32("F5F6F8", 16));

          return Color.FromRgb(Convert.ToInt32("494949", 16));
        }

        return s_tb.BackgroundColor;
      }
    }

    /// <inheritdoc/>
    public override Color ActiveEntryFieldColor
    {
      get
      {
        // On Mac the active entry color comes from the theme settings. Elsewhere it matches the
        // text box background, just like the inactive color.
        if (TargetOS.Mac == RhinoCode.TargetOS)
          return ThemeSettings.Content.Entry.Enabled.Background;

        return s_tb.BackgroundColor;
      }
    }

    /// <inheritdoc/>
    public override Color TabColor => ThemeSettings.Frame.Background;

    /// <inheritdoc/>
    public override Color ActiveTabColor
    {
      get
      {
        if (!IsDark)
          return Colors.White;

        return Color.FromRgb(Convert.ToInt32("1E1E1E", 16));
      }
    } 

    /// <inheritdoc/>
    public override Color TextColor => Rhino.UI.EtoExtensions.ToEto(AppearanceSettings.GetPaintColor(PaintColor.TextDisabled));

    /// <inheritdoc/>
    public override Color ActiveTextColor => Rhino.UI.EtoExtensions.ToEto(AppearanceSettings.GetPaintColor(PaintColor.TextEnabled));

    /// <inheritdoc/>
    public override Color AccentTextColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("D9D9D9", 16));

        return Color.FromRgb(Convert.ToInt32("C0C0C0", 16));
      }
    }

    /// <inheritdoc/>
    public override Color AccentActiveTextColor => SystemColors.HighlightText;

    /// <inheritdoc/>
    public override Color TrayTextColor
    {
      get
      {
        if (!IsDark)
          return Color.FromGrayscale(0.4f);

        return Color.FromGrayscale(0.6f);
      }
    }

    /// <inheritdoc/>
    public override Color MessageTextColor => Colors.White;

    /// <inheritdoc/>
    public override Color MessageOkColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("82B502", 16));

        return Color.FromRgb(Convert.ToInt32("74A300", 16));
      }
    }

    /// <inheritdoc/>
    public override Color MessageErrorColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("FF5343", 16));

        return Color.FromRgb(Convert.ToInt32("F41D09", 16));
      }
    }

    /// <inheritdoc/>
    public override Color MessageWarningColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("ED9B00", 16));

        return Color.FromRgb(Convert.ToInt32("F67500", 16));
      }
    }

    /// <inheritdoc/>
    public override Color MessageInfoColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("44A4FF", 16));

        return Color.FromRgb(Convert.ToInt32("3184EE", 16));
      }
    }

    /// <inheritdoc/>
    public override Color MessageBusyColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("ED9B00", 16));

        return Color.FromRgb(Convert.ToInt32("F67500", 16));
      }
    }

    /// <inheritdoc/>
    public override Color MessageRestoreColor => MessageOkColor;

    /// <inheritdoc/>
    public override Color MessageRunColor => MessageOkColor;

    /// <inheritdoc/>
    public override Color MessageDebugColor => MessageWarningColor;

    /// <inheritdoc/>
    public override Color MessageProfileColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("7259FF", 16));

        return Color.FromRgb(Convert.ToInt32("5A31ED", 16));
      }
    }

    /// <inheritdoc/>
    public override Color LogoDark
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("A5A5A5", 16));

        return Color.FromRgb(Convert.ToInt32("404040", 16));
      }
    }

    /// <inheritdoc/>
    public override Color LogoMedium
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("C3C3C3", 16));

        return Color.FromRgb(Convert.ToInt32("555555", 16));
      }
    }

    /// <inheritdoc/>
    public override Color LogoLight
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("D9D9D9", 16));

        return Color.FromRgb(Convert.ToInt32("6E6E6E", 16));
      }
    }

    /// <inheritdoc/>
    public override Color LogoAccent
    {
      get
      {
        if (!IsDark)
          return Colors.Black;

        return Colors.White;
      }
    }

    /// <inheritdoc/>
    public override Color TerminalBackgroundColor
    {
      get
      {
        if (!IsDark)
          return Colors.White;

        return Colors.Black;
      }
    }

    /// <inheritdoc/>
    public override Color TerminalErrorColor => MessageErrorColor;

    /// <inheritdoc/>
    public override Color EditorErrorMessage => Colors.White;

    /// <inheritdoc/>
    public override Color EditorErrorMarker
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("FF5343", 16));

        return Color.FromRgb(Convert.ToInt32("F41D09", 16));
      }
    }

    /// <inheritdoc/>
    public override Color EditorErrorLine
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("FFF3F3", 16));

        return Color.FromRgb(Convert.ToInt32("930000", 16));
      }
    }

    /// <inheritdoc/>
    public override Color PreviewTabColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("ED9B00", 16));

        return Color.FromRgb(Convert.ToInt32("F67500", 16));
      }
    }

    /// <inheritdoc/>
    public override Color PreviewTabBorderColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("ED9B00", 16));

        return Color.FromRgb(Convert.ToInt32("F67500", 16));
      }
    }

    /// <inheritdoc/>
    public override Color PreviewTabEditorBackgroundColor
    {
      get
      {
        if (!IsDark)
          return Color.FromRgb(Convert.ToInt32("F9F7F3", 16));

        return Color.FromRgb(Convert.ToInt32("282215", 16));
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Attempts to get a previously cached icon for the provided <paramref name="key"/>.
    /// </summary>
    /// <param name="key">A resource key.</param>
    /// <param name="icon">The cached <see cref="Icon"/>, if found.</param>
    /// <returns><see langword="true"/> if found; otherwise <see langword="false"/>.</returns>
    private static bool TryGetCachedIcon(string key, out Icon icon)
    {
      return s_iconCache.TryGetValue(key, out icon);
    }

    /// <summary>
    /// Caches the provided <paramref name="icon"/> under the provided <paramref name="key"/>.
    /// </summary>
    /// <param name="key">A resource key.</param>
    /// <param name="icon">An <see cref="Icon"/> to cache.</param>
    private static void CacheIcon(string key, Icon icon)
    {
      s_iconCache[key] = icon;
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(string id, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Medium)
    {
      // This overload renders at the size that belongs to iconSize. The explicit-size overloads
      // pass a size, and Size.Empty there also means the iconSize default.
      return TryGetIcon(id, GetIconSize(iconSize), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(Uri uri, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(uri), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(LanguageSpec langSpec, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(langSpec), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(ICode code, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(code), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(ILibrary library, ILibraryPath path, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(library, path), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(IProject project, ProjectPath path, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(project, path), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(library, path), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(library, entry), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(DiagnosticSeverity severity, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(severity), out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(string id, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(id, iconStyle, iconSize, renderSize, s_assembly, out icon);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(Uri uri, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(uri), renderSize, out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(LanguageSpec langSpec, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(langSpec), renderSize, out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(ILibrary library, ILibraryPath path, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(library, path), renderSize, out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(IProject project, ProjectPath path, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(project, path), renderSize, out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(library, path), renderSize, out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(library, entry), renderSize, out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override bool TryGetIcon(DiagnosticSeverity severity, Size renderSize, out Icon icon, IconStyle iconStyle = IconStyle.None, IconSize iconSize = IconSize.Compact)
    {
      return TryGetIcon(GetIconId(severity), renderSize, out icon, iconStyle, iconSize);
    }

    /// <inheritdoc/>
    public override string GetIconId(Uri uri)
    {
      if (uri is null)
        return string.Empty;

      // The endpoint extension arrives with its dot (".py"), and the dot is removed here so the
      // value matches the entries in s_files.
      string ext = uri.GetEndpointExt().Replace(".", string.Empty);

      // Only extensions listed in s_files produce an id, so an unknown extension yields an empty
      // string rather than a guessed name.
      if (!s_files.Contains(ext))
        return string.Empty;

      switch (ext)
      {
        // "py3" shares the Python artwork, and "yml" shares the YAML artwork. The three git dot
        // files share a single icon.
        case "py3":
          return "files.py";
        case "yml":
          return "files.yaml";
        case "gitattributes":
        case "gitconfig":
        case "gitignore":
          return "files.gitdotfile";
      }

      return $"files.{ext}";
    }

    /// <inheritdoc/>
    public override string GetIconId(LanguageSpec langSpec)
    {
      // Families not listed in s_langs return an empty id, and that id then finds no resource.
      if (!s_langs.Contains(langSpec.Taxon.Family))
        return string.Empty;

      switch (langSpec.Taxon.Family)
      {
        case "grasshopper":
          {
            // A grasshopper spec with a concrete implementation gets an id of the form
            // "languages.{implementation}.grasshopper". A spec whose implementation equals Any
            // breaks out of the switch and gets the generic grasshopper id below.
            if (langSpec.Taxon.Implementation != LanguageSpec.Any.Taxon.Implementation)
              return $"languages.{langSpec.Taxon.Implementation}." + langSpec.Taxon.Family;

            break;
          }
        case "python":
          {
            // Python 2 specs map to the IronPython icon. Every other Python version uses the
            // standard Python icon.
            if (langSpec.Version.Major == 2)
              return "languages.ironpython";

            return "languages.python";
          }
        default:
          {
            return $"languages.{langSpec.Taxon.Family}";
          }
      }

      return $"languages.grasshopper";
    }

    /// <inheritdoc/>
    public override string GetIconId(ICode code)
    {
      if (code is null)
        return string.Empty;

      // Project code is shown with its language icon rather than a file icon.
      if (code is ProjectCode pc)
        return GetIconId(pc.LanguageSpec);

      return GetFileIconId(code);
    }

    /// <inheritdoc/>
    public override string GetIconId(ILibrary c, ILibraryPath path)
    {
      // The Any language is checked first, so any path without a specific language is shown as a
      // plain folder.
      if (path.LanguageSpec == LanguageSpec.Any)
        return "editor.browsers.folder";

      if (path.LanguageSpec.Taxon.Family == "grasshopper")
        return "editor.browsers.folder.gh";

      // A path with a Uri is identified by its file extension. Only a path without a Uri falls
      // back to its language icon.
      if (path.Uri is Uri uri)
        return GetIconId(uri);

      return GetIconId(path.LanguageSpec);
    }

    /// <inheritdoc/>
    public override string GetIconId(IProject project, ProjectPath path)
    {
      // Well-known project folders get dedicated folder icons. Every other path is resolved
      // through the library mapping below.
      if (path.Id == Rhino3DProject.RhinoCommandsPathId)
        return "editor.browsers.folder.command";

      if (path.Id == Rhino3DProject.GrasshopperPathId)
        return "editor.browsers.folder.gh";

      if (path.Id == Rhino3DProject.GrasshopperComponentSourceId)
        return "editor.browsers.folder.gh";

      if (path.Id == Rhino3DProject.GrasshopperComponentCategoryId)
        return "editor.browsers.folder.ghpanel";

      return GetIconId((ILibrary)project, (ILibraryPath)path);
    }

    /// <inheritdoc/>
    public override string GetIconId(EditorLibrary c, EditorLibraryPath path)
    {
      return GetIconId(c, path.Kind, path.Attributes);
    }

    /// <inheritdoc/>
    public override string GetIconId(EditorLibrary c, EditorLibraryEntry entry)
    {
      return GetIconId(c, entry.Kind, entry.Attributes);
    }

    /// <inheritdoc/>
    public override string GetIconId(DiagnosticSeverity severity)
    {
      // The severity enum name is lowercased, so Error becomes "diagnostics.error".
      return "diagnostics." + severity.ToString().ToLower();
    }

    /// <inheritdoc/>
    public override Size GetIconSize(IconSize iconSize)
    {
      // Menu icons render at the same 16x16 size as compact icons. Medium renders at 24x24. Any
      // other size value yields Size.Empty.
      switch (iconSize)
      {
        case IconSize.Compact:
          return s_compactSize;
        case IconSize.Medium:
          return s_defaultSize;
        case IconSize.Menu:
          return s_compactSize;
        default:
          return Size.Empty;
      }
    }

    /// <summary>
    /// Attempts to get an icon for the provided <paramref name="iconId"/> and
    /// <paramref name="iconSize"/>.
    /// </summary>
    /// <remarks>
    /// This method loads embedded SVG resources.
    /// </remarks>
    /// <param name="iconId">An icon's identifier.</param>
    /// <param name="iconStyle">An <see cref="IconStyle"/> to apply to the resource.</param>
    /// <param name="iconSize">An <see cref="IconSize"/> that determines what directory to embedded SVG resources to load icons from.</param>
    /// <param name="size">The size to render the icon at; <see cref="Size.Empty"/> uses the size for <paramref name="iconSize"/>.</param>
    /// <param name="assembly">An assembly to look for icon resources in.</param>
    /// <param name="icon">An <see cref="Icon"/> to output, if found.</param>
    /// <returns><see langword="true"/> if found; otherwise <see langword="false"/>.</returns>
    private bool TryGetIcon(string iconId, IconStyle iconStyle, IconSize iconSize, Size size, Assembly assembly, out Icon icon)
    {
      icon = null;

      // An empty render size is replaced by the default size for iconSize, so callers may pass
      // Size.Empty.
      if (Size.Empty == size)
        size = GetIconSize(iconSize);

      // The cache key is built from the style before the Disabled and Hovered flags are stripped,
      // so the plain, hovered and disabled variants of one icon are cached as separate entries.
      // Because the theme id and IsDark are part of the key, light and dark icons never collide
      // after the theme switches.
      var key = GetResourceKey(iconId,
        Id,
        iconStyle,
        iconSize,
        IsDark) + $"@{size.Width}x{size.Height}";

      // We've previously cached this icon.
      if (TryGetCachedIcon(key, out var cachedIcon))
      {
        icon = cachedIcon;
        return true;
      }

      // Disabled and Hovered are applied by tinting in code rather than by picking a separate SVG,
      // so both flags are removed before the resource lookup. A disabled icon is never drawn as
      // hovered: when both flags are set, only the dimming is applied.
      bool isDisabled = iconStyle.HasFlag(IconStyle.Disabled);
      iconStyle &= ~IconStyle.Disabled;
      bool isHovered = iconStyle.HasFlag(IconStyle.Hovered) && !isDisabled;
      iconStyle &= ~IconStyle.Hovered;

      if (!TryGetCorrectedResourceKey(iconId, iconStyle, iconSize, out var resourceKey))
        return false;

      if (!SVGIcons.TryGetIconFromResource(resourceKey, size.Width, size.Height, assembly, out var iconFromResource))
        return false;

      if (isHovered)
      {
        // Hover tinting uses a lighter gray in light mode and a darker gray in dark mode, so the
        // hovered state stays visible against either background.
        iconFromResource = iconFromResource.FillIcon(IsDark ? s_hoverColorDark : s_hoverColorLight);
      }
      else if (isDisabled)
      {
        iconFromResource = iconFromResource.DimIcon();
      }

      // Only successful loads are cached, so a missing resource is looked up again on every
      // request.
      CacheIcon(key, iconFromResource);

      icon = iconFromResource;

      return true;
    }

    /// <summary>
    /// Attempts to get the resource key for the provided <paramref name="iconId"/>.
    /// </summary>
    /// <remarks>
    /// This method will attempt to translate the <paramref name="iconId"/>
    /// argument into an <i>actual</i> value based on weird legacy icon names.
    /// </remarks>
    /// <param name="iconId">An icon's identifier.</param>
    /// <param name="iconStyle">An <see cref="IconStyle"/> to apply to the resource.</param>
    /// <param name="iconSize">An <see cref="IconSize"/> that determines what directory to embedded SVG resources to load icons from.</param>
    /// <param name="resourceKey">The resource key to output, if found.</param>
    /// <returns><see langword="true"/> if found; otherwise <see langword="false"/>.</returns>
    private bool TryGetCorrectedResourceKey(string iconId, IconStyle iconStyle, IconSize iconSize,
      out string resourceKey)
    {
      resourceKey = null;

      // Embedded resource names start with the assembly name, so the same prefix has to be added
      // here for the name to match an entry in s_resources.
      var rsrcKeyPrefix = $"{s_assembly.GetName().Name}.";

      // Several command ids share one piece of artwork. Some are remapped only at a particular
      // icon size, so other sizes still look for their own dedicated file.
      switch (iconId)
      {
        case "editor.clearExplorerSearch":
        case "editor.clearHelpSearch":
          iconId = "editor.clearSearch";
          break;

        case "editor.templatesChangeDir":
        case "editor.testsChangeDir":
          iconId = "editor.genericChangeDir";
          break;

        case "editor.collapseVariablesTray":
        case "editor.collapseWatchTray":
          // The collapse-tray ids reuse the tree-collapse artwork only at Compact size. At every
          // other size they keep their own name.
          if (IconSize.Compact != iconSize)
            break;

          iconId = "editor.collapseTree";
          break;

        case "editor.toggleProjectTray":
        case "editor.toggleExplorerTray":
        case "editor.toggleSearchTray":
        case "editor.toggleTemplatesTray":
        case "editor.toggleExamplesTray":
        case "editor.toggleTestsTray":
        case "editor.toggleHelpTray":
          // The tray toggles share one browser or console icon only in menus. Toolbar sizes still
          // use the per-tray artwork.
          if (IconSize.Menu != iconSize)
            break;

          iconId = "editor.toggleBrowserTray";
          break;

        case "editor.toggleTerminalTray":
        case "editor.toggleDiagnosticsTray":
        case "editor.toggleBreakpointsTray":
        case "editor.toggleVariablesTray":
        case "editor.toggleVariableWatchTray":
        case "editor.toggleCallStackTray":
        case "editor.toggleHelpCardTray":
          if (IconSize.Menu != iconSize)
            break;

          iconId = "editor.toggleConsoleTray";
          break;

        case "editor.toggleCompletions":
        case "editor.toggleDiagnostics":
        case "editor.toggleLineNumbers":
        case "editor.toggleMinimap":
        case "editor.toggleNestedComplete":
        case "editor.toggleSnippetsComplete":
        case "editor.toggleWhitespaces":
        case "editor.toggleWordBasedComplete":
        case "editor.toggleMinimizeOnExec":
        case "editor.toggleRecordUndoOnExec":
        case "editor.toggleCompactBrowser":
        case "editor.toggleCompactConsole":
        case "editor.toggleCompactDashboard":
        case "editor.toggleCompactScriptTabs":
        case "editor.toggleDashboard":
        case "editor.toggleLegacyHelpTray":
          if (IconSize.Menu == iconSize)
            iconId = "editor.toggleGeneric";
          break;
      }

      var rsrcKey = $"{rsrcKeyPrefix}{GetThemeIconId(iconId, Id, iconStyle, iconSize, IsDark)}";

      if (s_resources.Contains(rsrcKey))
      {
        resourceKey = rsrcKey;

        return true;
      }

      // If no highlighted variant is embedded, the lookup retries without Highlighted, so a
      // highlighted request falls back to the plain artwork instead of failing.
      var iStyleNoHighlight = iconStyle & ~IconStyle.Highlighted;

      rsrcKey = rsrcKeyPrefix + GetThemeIconId(iconId, Id, iStyleNoHighlight, iconSize, IsDark);

      if (s_resources.Contains(rsrcKey)) 
      {
        resourceKey = rsrcKey;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Attempts to get the icon's identifier for the provided <paramref name="code"/>.
    /// </summary>
    /// <param name="code">An <see cref="ICode"/> object to get the icon for.</param>
    /// <returns>
    /// A string that points to an icon in this <see cref="Rhino3DTheme"/>
    /// for the provided code on success; or <see cref="string.Empty"/>.
    /// </returns>
    private static string GetFileIconId(ICode code)
    {
      // A code object without a Uri gets an empty extension, so the language switch below decides
      // the icon.
      string ext = code.Uri?.GetEndpointExt().Replace(".", string.Empty) ?? string.Empty;

      switch (ext)
      {
        // Grasshopper and project file extensions are checked before the language, so those files
        // keep their file icon whatever language they report.
        case "gh":
        case "ghx":
          return $"files.{ext}";

        case "rhproj":
          return "files.rhproj";
      }

      switch (code.LanguageSpec.Taxon.Family)
      {
        case "python":
          {
            if (code.LanguageSpec.Version.Major == 2)
              return "files.py2";

            return "files.py";
          }
        case "csharp": return "files.cs";
        case "visualbasic": return "files.vb";
        case "markdown": return "files.md";
        case "json": return "files.json";
        case "yaml": return "files.yaml";
        case "ini": return "files.ini";
        case "text": return "files.txt";
        case "gitDotFile": return "files.gitdotfile";
      }

      return string.Empty;
    }

    /// <summary>
    /// Attempts to get the icon's identifier for the provided <paramref name="kind"/>
    /// and <paramref name="attributes"/>.
    /// </summary>
    /// <param name="c">An <see cref="EditorLibrary"/> object to get the icon for.</param>
    /// <param name="kind">An <see cref="EditorLibraryKind"/> object to get the icon for.</param>
    /// <param name="attributes">Attributes to apply to the icon.</param>
    /// <returns>
    /// A string that points to an icon in this <see cref="Rhino3DTheme"/>
    /// for the provided kind and attributes.
    /// </returns>
    private static string GetIconId(EditorLibrary c,
      EditorLibraryKind kind, EditorLibraryAttribute attributes)
    {
      // The kind enum name is lowercased to form the id. Static members get a ".static" suffix,
      // for example "docs.method.static".
      var kindName = $"{kind}".ToLower();

      if (attributes.HasFlag(EditorLibraryAttribute.Static))
        return $"docs.{kindName}.static";

      return $"docs.{kindName}";
    }

    /// <summary>
    /// Gets a unique key to an embedded SVG resource for Rhino's Dark or Light
    /// respectively.
    /// </summary>
    /// <param name="iconId">An icon's identifier.</param>
    /// <param name="themeId">A theme's identifier.</param>
    /// <param name="iconStyle">An <see cref="IconStyle"/> to apply to the resource.</param>
    /// <param name="iconSize">An <see cref="IconSize"/> that determines what directory to embedded SVG resources to load icons from.</param>
    /// <param name="isDark">
    /// Whether or not the resource Key shall be for Rhino's "light" theme or "dark" theme.
    /// </param>
    /// <returns>A unique key for an embedded SVG resource.</returns>
    private static string GetResourceKey(string iconId, string themeId,
      IconStyle iconStyle, IconSize iconSize, bool isDark)
    {
      return $"{s_assembly.GetName().Name}." + GetThemeIconId(iconId, themeId, iconStyle, iconSize, isDark);
    }

    /// <summary>
    /// Gets a theme-specific icon identifier which can be used to obtain an
    /// embedded resource from <see cref="Assembly.GetManifestResourceNames"/>.
    /// </summary>
    /// <param name="iconId">An icon's identifier.</param>
    /// <param name="themeId">A theme's identifier.</param>
    /// <param name="iconStyle">An <see cref="IconStyle"/> to apply to the resource.</param>
    /// <param name="iconSize">An <see cref="IconSize"/> that determines what directory to embedded SVG resources to load icons from.</param>
    /// <param name="isDark">
    /// Whether or not the resource Key shall be for Rhino's "light" theme or "dark" theme.
    /// </param>
    /// <returns>A theme-specific icon identifier.</returns>
    private static string GetThemeIconId(string iconId, string themeId,
      IconStyle iconStyle, IconSize iconSize, bool isDark)
    {
      // This builds names such as "rhino.files_py_compact_darkmode.svg" for iconId "files.py",
      // theme "rhino", IconSize.Compact and dark mode. Dots in the id become underscores so that
      // the only dots left are the theme separator and the extension. Medium adds no size suffix.
      // Hovered takes precedence over Disabled when both are set.
      var sb = new StringBuilder(themeId);
      sb.Append('.');
      sb.Append(iconId.Replace(".", "_"));

      switch (iconSize)
      {
        case IconSize.Compact:
          sb.Append("_compact");
          break;
        case IconSize.Menu:
          sb.Append("_menu");
          break;
      }

      if (iconStyle.HasFlag(IconStyle.Highlighted))
        sb.Append("_highlighted");

      if (iconStyle.HasFlag(IconStyle.Hovered))
        sb.Append("_hover");
      else if (iconStyle.HasFlag(IconStyle.Disabled))
        sb.Append("_disabled");

      if (isDark)
        sb.Append("_darkmode");

      sb.Append(".svg");

      return sb.ToString();
    }

    /// <inheritdoc/>
    protected override void OnThemeChanged()
    {
      base.OnThemeChanged();
      // A fresh TextBox picks up the current platform background, and EntryFieldColor and
      // ActiveEntryFieldColor read their color from this box.
      s_tb = new();
    }

    #endregion

    #region Fields

    // Assembly this theme shall be run in.
    private static readonly Assembly s_assembly = typeof(Rhino3DTheme).Assembly;

    // A hashset of resource names in this assembly.
    private static readonly HashSet<string> s_resources = 
      [..s_assembly.GetManifestResourceNames()];

    // Color constants.
    private static readonly Color s_hoverColorLight = 
      Color.FromRgb(Convert.ToInt32("C8C8C8", 16));
    /// <summary>
    /// These grays are the fill colors used for hovered icons in light and dark mode.
    /// </summary>
    private static readonly Color s_hoverColorDark = 
      Color.FromRgb(Convert.ToInt32("5C5C5C", 16));

    // Size constants.
    private static readonly Size s_defaultSize = new(24, 24);
    /// <summary>
    /// Compact and menu icons share this 16x16 size.
    /// </summary>
    private static readonly Size s_compactSize = new(16, 16);

    // Languages.
    private static readonly string[] s_langs = ["python", "csharp", "visualbasic",
      "markdown", "json", "yaml", "ini", "text", "gitDotFile", "grasshopper"];

    // Files.
    private static readonly string[] s_files = ["py", "py2", "py3", "cs", "vb",
      "md", "json", "yaml", "yml", "ini", "txt", "gitattributes", "gitconfig",
      "gitignore", "gh", "ghx", "rhproj"];

    // A text box whose background color is used for entry fields. It is
    // recreated whenever the theme changes.
#pragma warning disable CA2211 // Non-constant fields should not be visible
    private static TextBox s_tb = new();
#pragma warning restore CA2211 // Non-constant fields should not be visible

    // Cached icons, keyed by their resource key.
    private static readonly Dictionary<string, Icon> s_iconCache = new();

    #endregion
  }
