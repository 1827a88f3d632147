/*
 * Exercises the Rhino 3D project model: saving a project of commands to a .rhproj file and loading
 * it back, building the loaded commands into a plug-in project, and importing a legacy .rhc
 * project. It also covers naming and validating commands, parsing build target specs, and passing
 * a command through EncryptProject and DecryptProject. Languages registers the proxy C# and Python
 * 3 languages the first time any of its members is used, and gives each test a fresh temporary
 * folder with script files in it. The Server subclass lets a legacy project load while it answers
 * no endpoint.
 */
using System;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Projects.Proxies;
using Xunit;

namespace Projects.Tests
{
  /// <summary> The runtime's C# and Python languages, as the project's proxy languages stand for them. </summary>
  static class Languages
  {
    static Languages()
    {
      // Only C# is checked, so Python 3 is registered only when C# is missing too; the check keeps
      // the proxies from being registered twice.
      if (!RhinoCode.Languages.Contains<ProxyCSharp>())
      {
        RhinoCode.Languages.Register(new ProxyCSharp());
        RhinoCode.Languages.Register(new ProxyPython3());
      }
    }

    public static string Folder(string text = null)
    {
      // A new GUID on every call keeps tests from sharing files.
      var folder = Path.Combine(Path.GetTempPath(), "proj-" + Guid.NewGuid());
      Directory.CreateDirectory(folder);
      return folder;
    }

    public static Uri Script(string folder, string name, string text)
    {
      var path = Path.Combine(folder, name);
      File.WriteAllText(path, text);
      // Returns an absolute file Uri; the project stores it relative to its own file, as the test
      // below asserts.
      return new Uri(path);
    }
  }

  public class ProjectFileTests
  {
    [Fact]
    public void AProjectOfACSharpAndAPythonCommandIsSavedAndLoadedBack()
    {
      var folder = Languages.Folder();
      var project = new Rhino3DProject(Guid.NewGuid(), new Rhino3DProjectSettings(Rhino3DProject.CreateBuildTarget(8), null));
      project.Identity.Name = "Tools";
      // The space in "Make Box.cs" becomes an underscore in the command's title.
      project.Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, Languages.Script(folder, "Make Box.cs", "// box")));
      project.Add(new Rhino3DCommand(Rhino3DCommandKind.Hidden, Languages.Script(folder, "count.py", "print(1)")));
      var file = Path.Combine(folder, "Tools.rhproj");

      project.Store(new FileStorage(file));
      var loaded = new Rhino3DProject();
      loaded.Load(new FileStorage(file));

      // The stored uri is relative to the project file.
      Assert.Contains("\"uri\": \"Make Box.cs\"", File.ReadAllText(file));
      Assert.Equal((project.Id, "Tools", "rh8"), (loaded.Id, loaded.Identity.Name, loaded.Settings.BuildTarget.Slug));
      // Ordering by kind puts Normal before Hidden, which is the order the asserts below rely on.
      var commands = loaded.GetCommands().OrderBy(c => c.Kind).ToArray();
      Assert.Equal(new[] { "Make_Box", "count" }, commands.Select(c => c.Title));
      Assert.Equal(new[] { Rhino3DCommandKind.Normal, Rhino3DCommandKind.Hidden }, commands.Select(c => c.Kind).ToArray());
      Assert.True(LanguageSpec.CSharp.Matches(commands[0].LanguageSpec));
      Assert.True(LanguageSpec.Python.Matches(commands[1].LanguageSpec));
      // When read back, the relative uri resolves against the project file's folder to an absolute
      // one.
      Assert.Equal(new Uri(Path.Combine(folder, "count.py")), commands[1].Uri);
      // Only the Normal command is visible; the Hidden one is left out.
      Assert.Single(loaded.GetVisibleCommands());
    }

    // The languages registered with no capabilities of their own run their codes, so the commands read from the file go into the plug-in's project.
    [Fact]
    public void TheCommandsOfAProjectFileAreBuiltIntoThePluginProject()
    {
      var folder = Languages.Folder();
      var project = new Rhino3DProject(Guid.NewGuid(), new Rhino3DProjectSettings(Rhino3DProject.CreateBuildTarget(8), null));
      project.Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, Languages.Script(folder, "MakeBox.cs", "// box")));
      project.Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, Languages.Script(folder, "count.py", "print(1)")));
      var file = Path.Combine(folder, "Tools.rhproj");
      project.Store(new FileStorage(file));

      var loaded = new Rhino3DProject();
      loaded.Load(new FileStorage(file));

      // Ordinal ordering puts "MakeBox" before "count", since uppercase letters sort before
      // lowercase.
      Assert.Equal(new[] { "MakeBox", "count" }, loaded.CreateRhinoProject().GetCodes().Select(c => c.Title).OrderBy(t => t, StringComparer.Ordinal));
    }

    [Fact]
    public void ALegacyProjectIsImportedAndCanNotBeWrittenBack()
    {
      var folder = Languages.Folder();
      Languages.Script(folder, "hello.py", "print('hi')");
      var rhc = Path.Combine(folder, "Old.rhc");
      File.WriteAllText(rhc, @"<RhinoScriptCompilerProject>
  <Plugin><PluginName>Old Tools</PluginName><Description>From before</Description><SemanticVersion>1.2.3</SemanticVersion>
    <AuthorName>Ada</AuthorName><AuthorEmail>ada@example.org</AuthorEmail><MinimumRhinoVersion>7.0</MinimumRhinoVersion></Plugin>
  <Commands><Command><Path>hello.py</Path><Name>Say Hello</Name><Type>Transparent</Type></Command><Command><Name>NoPath</Name></Command></Commands>
</RhinoScriptCompilerProject>");

      // The server is set before Load, and its TryInvoke refuses every endpoint.
      var project = new Rhino3DProject { Server = new Server() };
      project.Load(new FileStorage(rhc));

      // The three-part version reads back with a fourth part of 0, and MinimumRhinoVersion 7.0
      // gives the rh7 build target.
      Assert.Equal(("Old Tools", "From before", "1.2.3.0", "Ada"), (project.Identity.Name, project.Identity.Description, project.Identity.Version.ToString(), project.Identity.Publisher.Name));
      Assert.Equal("rh7", project.Settings.BuildTarget.Slug);
      // The command without a Path is dropped, so only "Say Hello" loads, as a Transparent Python
      // 2 command whose title has an underscore.
      var command = Assert.Single(project.GetCodes().OfType<Rhino3DCommand>());
      Assert.Equal(("Say_Hello", Rhino3DCommandKind.Transparent), (command.Title, command.Kind));
      Assert.Equal(LanguageSpec.Python2, command.LanguageSpec);
      // A project loaded from a legacy file refuses Store.
      Assert.Throws<ProjectReadOnlyStorageException>(() => project.Store());
    }

    sealed class Server : BaseRhino3DProjectServer
    {
      public override bool TryInvoke(string endpoint, Rhino.Runtime.Code.Execution.InvokeContext context) => false;
    }

    [Theory]
    [InlineData(" _a b.py", "a_b")]
    [InlineData("__Draw Curve.cs", "Draw_Curve")]
    [InlineData("x-y!z.py", "xyz")]
    public void CommandNamesKeepLettersDigitsAndUnderscores(string file, string name)
    {
      var folder = Languages.Folder();
      var command = new Rhino3DCommand(Rhino3DCommandKind.Normal, Languages.Script(folder, "s.py", "pass"), file);
      // Titles lose the extension and any leading spaces and underscores, turn inner spaces into
      // underscores and drop other punctuation: " _a b.py" gives "a_b" and "x-y!z.py" gives "xyz".
      Assert.Equal(name, command.Title);
    }

    [Theory]
    [InlineData("Make_Box 2", true)]
    [InlineData("Make-Box", false)]
    [InlineData("Box!", false)]
    public void OnlyLettersDigitsUnderscoresAndSpacesAreValidInACommandName(string name, bool valid)
    {
      // Record.Exception returns null when validation throws nothing, so null means the name is
      // valid.
      var error = Record.Exception(() => Rhino3DCommand.ValidateCommandName(name));
      Assert.Equal(valid, error is null);
    }

    /// <summary>
    /// "8.*" maps to rh8 and "8.11" to rh8_11; an OS named after the version, either bare, in its
    /// own parentheses or after a dash inside them, adds -mac or -win.
    /// </summary>
    [Theory]
    [InlineData("Rhino3D (8.*)", "rh8", TargetOS.Any)]
    [InlineData("Rhino3D (8.11)", "rh8_11", TargetOS.Any)]
    [InlineData("Rhino3D (8.*) macOS", "rh8-mac", TargetOS.Mac)]
    [InlineData("Rhino3D (8.11) Windows", "rh8_11-win", TargetOS.Windows)]
    [InlineData("Rhino3D (7.*) win", "rh7-win", TargetOS.Windows)]
    [InlineData("Rhino3D (8.* - macOS)", "rh8-mac", TargetOS.Mac)]
    [InlineData("Rhino3D (8.11) (Windows)", "rh8_11-win", TargetOS.Windows)]
    public void TargetSpecsGiveTheirBuildTargets(string spec, string slug, TargetOS os)
    {
      Assert.True(Rhino3DProject.TryParseTargetSpec(spec, out var target));
      Assert.Equal((slug, os), (target.Slug, target.Host.OS));
    }

    [Fact]
    public void ATargetSpecWithoutAVersionGivesNoTarget()
    {
      Assert.False(Rhino3DProject.TryParseTargetSpec("Rhino3D", out var target));
      Assert.Null(target);
    }

    [Fact]
    public void ProjectDataRoundTripsThroughBase64()
    {
      var folder = Languages.Folder();
      // The build command's Uri is null, as asserted below, and its file name and text contain
      // non-ASCII characters that must survive the round trip.
      var command = new Rhino3DCommand(Rhino3DCommandKind.Transparent, Languages.Script(folder, "Ünïcode.py", "print('é')")).CreateBuildCommand();

      var data = Rhino3DProject.EncryptProject(command);
      // Decoding to the base type still yields the concrete Rhino3DCommand.
      var back = Rhino3DProject.DecryptProject<Rhino3DProjectCode>(data);

      var read = Assert.IsType<Rhino3DCommand>(back);
      Assert.Equal((command.Id, command.Title, Rhino3DCommandKind.Transparent, null), (read.Id, read.Title, read.Kind, read.Uri));
      // The stored Text must go through Decrypt to give back the script.
      Assert.Equal("print('é')", Rhino3DProject.Decrypt(read.Text));
    }
  }
}
