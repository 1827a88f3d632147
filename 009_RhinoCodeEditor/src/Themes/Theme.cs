/*
 * Defines what every editor theme must supply: colours, icon ids and icons for uris, languages,
 * codes, library and project paths and diagnostic severities, plus layout constants shared by all
 * themes. Concrete themes implement the abstract members, while the profiler colours fall back to
 * the general colours unless overridden. ThemeRegistry holds the active instance, and
 * OnThemeChanged forwards a change to the registry only for that instance. TryGetIconSequence
 * builds animations from the single-icon lookup, so it works on any theme that names frames by its
 * pattern.
 */
using Eto.Drawing;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Projects;

namespace RhinoCodeEditor.Themes;

/// <summary>
/// Base of the editor's themes: the colours, icon ids, icon sizes and icons a theme supplies,
/// and the layout sizes every theme shares.
/// </summary>
public abstract class Theme
{
  #region Layout

  /// <summary>
  /// These are compile-time constants, so a subclass cannot change them, and code that reads them
  /// gets the values built in at compile time.
  /// </summary>
  public const int LayoutSpacing = 4;
  public const int LayoutPadding = 8;
  public const int HeaderHeight = 28;
  public const int TrayHeight = 24;
  public const int SplitterGrabBarWidth = 6;
  /// <summary>
  /// The dashboard's minimum and normal heights are the same (36), and its compact height of 28
  /// equals HeaderHeight.
  /// </summary>
  public const int MinDashboardHeight = 36;
  public const int DashboardHeight = 36;
  public const int DashboardCompactHeight = 28;
  public const int MinConsoleHeight = 80;
  public const int MinCodeEditorHeight = 120;
  public const int MinBrowserWidth = 160;
  public const int MinCodeEditorWidth = 240;
  /// <summary>
  /// Size is a struct and cannot be const, so the 640 by 480 minimum is a get-only static property
  /// set once.
  /// </summary>
  public static Size WindowMinimumSize { get; } = new(640, 480);

  #endregion

  /// <summary>
  /// Id and Title are fixed at construction, and ToString returns Title.
  /// </summary>
  protected Theme(string id, string title)
  {
    Id = id;
    Title = title;
  }

  public string Id { get; }

  public string Title { get; }

  /// <summary>
  /// A theme is dark when its field colour is darker than middle grey.
  /// </summary>
  public virtual bool IsDark => FieldColor.ToHSL().L < 0.5f;

  #region Colours

  /// <summary>
  /// Every concrete theme must supply each colour below because the base gives no defaults; IsDark
  /// reads FieldColor, so a theme's darkness follows its field colour.
  /// </summary>
  public abstract Color FieldColor { get; }
  public abstract Color TrayColor { get; }
  public abstract Color BorderColor { get; }
  public abstract Color PromptFieldColor { get; }
  public abstract Color PromptInputColor { get; }
  public abstract Color PromptInputGroupTextColor { get; }
  public abstract Color PromptInputGroupColor { get; }
  public abstract Color EntryFieldColor { get; }
  public abstract Color ActiveEntryFieldColor { get; }
  public abstract Color TabColor { get; }
  public abstract Color ActiveTabColor { get; }
  public abstract Color TextColor { get; }
  public abstract Color ActiveTextColor { get; }
  public abstract Color AccentTextColor { get; }
  public abstract Color AccentActiveTextColor { get; }
  public abstract Color TrayTextColor { get; }
  public abstract Color MessageTextColor { get; }
  public abstract Color MessageOkColor { get; }
  public abstract Color MessageErrorColor { get; }
  public abstract Color MessageWarningColor { get; }
  public abstract Color MessageInfoColor { get; }
  public abstract Color MessageBusyColor { get; }
  public abstract Color MessageRestoreColor { get; }
  public abstract Color MessageRunColor { get; }
  public abstract Color MessageDebugColor { get; }
  public abstract Color MessageProfileColor { get; }
  public abstract Color LogoDark { get; }
  public abstract Color LogoMedium { get; }
  public abstract Color LogoLight { get; }
  public abstract Color LogoAccent { get; }
  public abstract Color TerminalBackgroundColor { get; }
  public abstract Color TerminalErrorColor { get; }
  public abstract Color EditorErrorMessage { get; }
  public abstract Color EditorErrorMarker { get; }
  public abstract Color EditorErrorLine { get; }
  public abstract Color PreviewTabColor { get; }
  public abstract Color PreviewTabBorderColor { get; }
  public abstract Color PreviewTabEditorBackgroundColor { get; }

  // The profiler's ruler and graphs take the theme's own colours unless a theme says otherwise.
  public virtual Font ProfilerRulerFont => SystemFonts.Default();
  /// <summary>
  /// For example, a theme that overrides only TextColor also changes the ruler text, because this
  /// property reads TextColor each time.
  /// </summary>
  public virtual Color ProfilerRulerTextColor => TextColor;
  public virtual Color ProfilerRulerTickColor => BorderColor;
  public virtual Color ProfilerRulerBorderColor => BorderColor;
  public virtual Color ProfilerRulerBackgroundColor => TrayColor;
  public virtual Color ProfilerTimeSpanMeasureColor => MessageProfileColor;
  public virtual Color ProfilerGraphCanvasColor => FieldColor;
  public virtual Color ProfilerGraphTextColor => ActiveTextColor;
  public virtual Color ProfilerGraphGridColor => BorderColor;

  #endregion

  #region Icons

  /// <summary>
  /// Maps a size class to pixels; since Medium equals Default and Small equals Compact,
  /// implementations get only three distinct values.
  /// </summary>
  public abstract Size GetIconSize(IconSize iconSize);

  public abstract string GetIconId(Uri uri);
  public abstract string GetIconId(LanguageSpec langSpec);
  public abstract string GetIconId(ICode code);
  public abstract string GetIconId(ILibrary library, ILibraryPath path);
  public abstract string GetIconId(IProject project, ProjectPath path);
  public abstract string GetIconId(EditorLibrary library, EditorLibraryPath path);
  public abstract string GetIconId(EditorLibrary library, EditorLibraryEntry entry);
  public abstract string GetIconId(DiagnosticSeverity severity);

  /// <summary>
  /// The string overload defaults to IconSize.Medium while every other overload defaults to
  /// Compact, so a call by id and a call by object with no size given ask for different size
  /// classes.
  /// </summary>
  public abstract bool TryGetIcon(string id, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Medium);
  public abstract bool TryGetIcon(Uri uri, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(LanguageSpec langSpec, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(ICode code, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(ILibrary library, ILibraryPath path, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(IProject project, ProjectPath path, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(DiagnosticSeverity severity, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);

  /// <summary>
  /// These take a pixel size to render at as well as the size class; unlike the first group, there
  /// is no ICode overload.
  /// </summary>
  public abstract bool TryGetIcon(string id, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(Uri uri, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(LanguageSpec langSpec, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(ILibrary library, ILibraryPath path, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(IProject project, ProjectPath path, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);
  public abstract bool TryGetIcon(DiagnosticSeverity severity, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact);

  /// <summary>
  /// The frames of an animated icon: the icons "{id}.frame0", "{id}.frame1", ... up to the first
  /// one the theme lacks. False when there is no first frame.
  /// </summary>
  public virtual bool TryGetIconSequence(string id, out List<Icon> sequence, IconStyle style = IconStyle.Default, IconSize size = IconSize.Default)
  {
    // Frames are numbered from zero with no gaps: sequence.Count is the next index, so with frame0
    // and frame1 present and frame2 missing the loop stops at two frames, and a later frame3 is
    // never read.
    sequence = new List<Icon>();
    while (TryGetIcon($"{id}.frame{sequence.Count}", out var frame, style, size))
      sequence.Add(frame);

    // When this is false, an empty list still comes back through the out parameter.
    return sequence.Count > 0;
  }

  #endregion

  /// <summary>
  /// Called when the host's look changes; when this theme is active, the editor is told so it
  /// redraws.
  /// </summary>
  protected virtual void OnThemeChanged()
  {
    // This is a reference comparison, so a separate theme object does not raise the registry's
    // event; only the instance set as active does.
    if (ReferenceEquals(ThemeRegistry.ActiveTheme, this))
      ThemeRegistry.OnActiveThemeChanged();
  }

  public override string ToString() => Title;
}
