/*
 * Checks how the theme picks icon ids for files, languages, project folders and diagnostics, and
 * which colours it gives under the headless platform's light paint. The static constructor
 * initializes the headless platform first and only then builds the single theme that every test
 * shares.
 */
using System;
using Eto.Drawing;
using EtoHeadless;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Themes;
using Xunit;

namespace Projects.Tests
{
  public class ThemeTests
  {
    static readonly Rhino3DTheme s_theme;

    static ThemeTests()
    {
      // The Eto platform is set up before the theme is constructed, so the Eto types the theme
      // uses have a platform.
      HeadlessPlatform.Initialize();
      s_theme = new Rhino3DTheme();
    }

    /// <summary>
    /// The extension decides the icon: ".py3" maps to files.py and ".gitignore" to
    /// files.gitdotfile. An unknown extension gives an empty string, not null.
    /// </summary>
    [Theory]
    [InlineData("file:///s/a.py3", "files.py")]
    [InlineData("file:///s/conf.yml", "files.yaml")]
    [InlineData("file:///s/.gitignore", "files.gitdotfile")]
    [InlineData("file:///s/Tools.rhproj", "files.rhproj")]
    [InlineData("file:///s/notes.docx", "")]
    public void FilesAreKnownByTheirExtension(string uri, string id)
    {
      Assert.Equal(id, s_theme.GetIconId(new Uri(uri)));
    }

    /// <summary>
    /// For the python family the version decides the icon: "2" gives languages.ironpython and "3"
    /// gives languages.python. A specific middle segment gets its own longer id, and an unknown
    /// family gives an empty string.
    /// </summary>
    [Theory]
    [InlineData("*.*.python", "2", "languages.ironpython")]
    [InlineData("*.*.python", "3", "languages.python")]
    [InlineData("*.*.grasshopper", null, "languages.grasshopper")]
    [InlineData("*.mcneel.grasshopper", null, "languages.mcneel.grasshopper")]
    [InlineData("*.*.cobol", null, "")]
    public void LanguagesAreKnownByTheirFamily(string taxon, string version, string id)
    {
      Assert.Equal(id, s_theme.GetIconId(new LanguageSpec(taxon, version)));
    }

    [Fact]
    public void TheProjectsWellKnownFoldersHaveTheirOwnIcons()
    {
      var project = new Rhino3DProject();
      // The two well-known path ids get their own folder icons, while any other Guid falls back to
      // the plain folder icon.
      Assert.Equal("editor.browsers.folder.command", s_theme.GetIconId(project, new ProjectPath(Rhino3DProject.RhinoCommandsPathId, null)));
      Assert.Equal("editor.browsers.folder.ghpanel", s_theme.GetIconId(project, new ProjectPath(Rhino3DProject.GrasshopperComponentCategoryId, null)));
      Assert.Equal("editor.browsers.folder", s_theme.GetIconId(project, new ProjectPath(Guid.NewGuid(), null)));
      Assert.Equal("diagnostics.warning", s_theme.GetIconId(DiagnosticSeverity.Warning));
    }

    [Fact]
    public void TheHostsLightPaintGivesTheLightColours()
    {
      Assert.False(s_theme.IsDark);
      Assert.Equal(Color.FromArgb(240, 240, 240), s_theme.FieldColor);
      Assert.Equal(Color.FromRgb(0xFF5343), s_theme.MessageErrorColor);
      // Under the light paint, debug messages use the same colour as warnings.
      Assert.Equal(s_theme.MessageWarningColor, s_theme.MessageDebugColor);
    }
  }
}
