/*
 * Tests the Theme base class and ThemeRegistry through IdTheme. IdTheme is a stub in which every
 * colour is one field colour and icons exist only for the ids it was built with. The first test
 * expects TryGetIconSequence to gather frames named "id.frameN" from 0 up to the first missing
 * number. The second sets a dark and then a light active theme. It expects IsDark and the
 * storage-site theme to follow the field colour, and ActiveThemeChanged to fire when the active
 * theme is set and when the active theme itself changes. The registry is left with no active theme
 * afterwards.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using EtoHeadless;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Themes;
using Xunit;

namespace CodeEditor.Tests
{
  // The active theme is shared with the editor windows, so these run apart from them.
  [Collection("editor windows")]
  public class ThemeTests
  {
    // A theme of one field colour whose icons are the ids it is given.
    sealed class IdTheme : Theme
    {
      /// <summary>
      /// Ids for which TryGetIcon gives an icon; all other ids give none.
      /// </summary>
      readonly HashSet<string> m_ids;
      /// <summary>
      /// The single colour returned by every colour property.
      /// </summary>
      readonly Color m_field;

      /// <summary>
      /// With no ids given, no icon lookup succeeds.
      /// </summary>
      public IdTheme(Color field, params string[] ids) : base("test", "Test") { m_field = field; m_ids = new HashSet<string>(ids); }

      /// <summary>
      /// Exposes the protected OnThemeChanged, so the test can raise a look change on a theme
      /// whether it is active or not.
      /// </summary>
      public void ChangeLook() => OnThemeChanged();

      /// <summary>
      /// The id lookup that decides every other overload below: an icon exists only for a listed
      /// id.
      /// </summary>
      public override bool TryGetIcon(string id, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Medium)
      {
        // A 1×1 bitmap is enough, since the tests only check whether an icon exists, not what it
        // shows.
        icon = m_ids.Contains(id) ? new Icon(1, new Bitmap(1, 1, PixelFormat.Format32bppRgba)) : null;
        return icon is not null;
      }

      /// <summary>
      /// Every colour property below returns this same colour, so whichever colour the registry
      /// uses to judge darkness, it sees the grey given to the constructor.
      /// </summary>
      public override Color FieldColor => m_field;
      public override Color TrayColor => m_field; public override Color BorderColor => m_field; public override Color PromptFieldColor => m_field; public override Color PromptInputColor => m_field;
      public override Color PromptInputGroupTextColor => m_field; public override Color PromptInputGroupColor => m_field; public override Color EntryFieldColor => m_field; public override Color ActiveEntryFieldColor => m_field;
      public override Color TabColor => m_field; public override Color ActiveTabColor => m_field; public override Color TextColor => m_field; public override Color ActiveTextColor => m_field; public override Color AccentTextColor => m_field;
      public override Color AccentActiveTextColor => m_field; public override Color TrayTextColor => m_field; public override Color MessageTextColor => m_field; public override Color MessageOkColor => m_field; public override Color MessageErrorColor => m_field;
      public override Color MessageWarningColor => m_field; public override Color MessageInfoColor => m_field; public override Color MessageBusyColor => m_field; public override Color MessageRestoreColor => m_field; public override Color MessageRunColor => m_field;
      public override Color MessageDebugColor => m_field; public override Color MessageProfileColor => m_field; public override Color LogoDark => m_field; public override Color LogoMedium => m_field; public override Color LogoLight => m_field;
      public override Color LogoAccent => m_field; public override Color TerminalBackgroundColor => m_field; public override Color TerminalErrorColor => m_field; public override Color EditorErrorMessage => m_field; public override Color EditorErrorMarker => m_field;
      public override Color EditorErrorLine => m_field; public override Color PreviewTabColor => m_field; public override Color PreviewTabBorderColor => m_field; public override Color PreviewTabEditorBackgroundColor => m_field;
      /// <summary>
      /// A fixed 16×16 size for every icon size.
      /// </summary>
      public override Size GetIconSize(IconSize iconSize) => new Size(16, 16);
      /// <summary>
      /// No URI, language, code, library, project or severity is mapped to an icon id.
      /// </summary>
      public override string GetIconId(Uri uri) => null; public override string GetIconId(LanguageSpec langSpec) => null; public override string GetIconId(ICode code) => null; public override string GetIconId(ILibrary library, ILibraryPath path) => null;
      public override string GetIconId(IProject project, ProjectPath path) => null; public override string GetIconId(EditorLibrary library, EditorLibraryPath path) => null; public override string GetIconId(EditorLibrary library, EditorLibraryEntry entry) => null; public override string GetIconId(DiagnosticSeverity severity) => null;
      /// <summary>
      /// Each lookup by URI, language, code, library, project or severity calls the id lookup with
      /// an empty id, so the id set decides these results as well.
      /// </summary>
      public override bool TryGetIcon(Uri uri, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(LanguageSpec langSpec, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(ICode code, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(ILibrary library, ILibraryPath path, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(IProject project, ProjectPath path, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(DiagnosticSeverity severity, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      /// <summary>
      /// Keeps the id and ignores the render size, so frame lookups at any size still hit the
      /// listed ids.
      /// </summary>
      public override bool TryGetIcon(string id, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon(id, out icon);
      public override bool TryGetIcon(Uri uri, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(LanguageSpec langSpec, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(ILibrary library, ILibraryPath path, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(IProject project, ProjectPath path, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(EditorLibrary library, EditorLibraryPath path, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      public override bool TryGetIcon(EditorLibrary library, EditorLibraryEntry entry, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
      /// <summary>
      /// Like the overloads above, this ignores the render size and asks the id lookup with an
      /// empty id.
      /// </summary>
      public override bool TryGetIcon(DiagnosticSeverity severity, Size renderSize, out Icon icon, IconStyle style = IconStyle.None, IconSize size = IconSize.Compact) => TryGetIcon("", out icon);
    }

    [Fact]
    public void AnimationFramesRunUpToTheFirstMissingOne()
    {
      HeadlessPlatform.Initialize();
      // frame2 is missing on purpose, so the sequence stops after frame1 and never reaches frame3.
      var theme = new IdTheme(Colors.White, "run.frame0", "run.frame1", "run.frame3");

      Assert.True(theme.TryGetIconSequence("run", out var frames));
      // Two frames: frame0 and frame1.
      Assert.Equal(2, frames.Count);
      // "stop" has no frame0, so no sequence is found at all.
      Assert.False(theme.TryGetIconSequence("stop", out _));
    }

    // The active theme decides the editor's look: a dark field colour makes it dark, storage-site
    // dialogs follow, and a look change of the active theme (only) is announced.
    [Fact]
    public void TheActiveThemeSetsTheLookAndAnnouncesItsChanges()
    {
      HeadlessPlatform.Initialize();
      // A grey of 0.2 is expected to count as dark and one of 0.9 as light.
      var dark = new IdTheme(Color.FromGrayscale(0.2f));
      var light = new IdTheme(Color.FromGrayscale(0.9f));
      int changes = 0;
      // A named local function, so the same delegate can be both added and removed.
      void count() => changes++;
      ThemeRegistry.ActiveThemeChanged += count;
      try
      {
        ThemeRegistry.ActiveTheme = dark;
        Assert.True(ThemeRegistry.IsDark);
        Assert.Equal(StorageSiteTheme.Dark, ThemeRegistry.StorageSiteTheme);

        dark.ChangeLook();
        light.ChangeLook();
        // Setting dark gives change 1 and dark's own change gives 2; light's change is not
        // announced while light is inactive.
        Assert.Equal(2, changes);

        ThemeRegistry.ActiveTheme = light;
        Assert.False(ThemeRegistry.IsDark);
        // Switching the active theme to light is the third announcement.
        Assert.Equal(3, changes);
      }
      finally
      {
        ThemeRegistry.ActiveThemeChanged -= count;
        // Clearing the active theme lets EditorTests.Open install its default theme through ??=
        // when it runs later.
        ThemeRegistry.ActiveTheme = null;
      }
    }
  }
}
