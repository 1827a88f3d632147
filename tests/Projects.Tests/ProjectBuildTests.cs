/*
 * Builds a two-command project into a temporary folder and checks the plug-in assembly, the
 * package and the generated solution. Two edge cases are also covered: a project without a url,
 * and a project without a host. Project sets up the identity and the commands, HostedProject
 * supplies the host that Build requires, and Progress discards every report.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Mono.Cecil;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Projects;
using RhinoCodePlatform.Projects;
using Xunit;

namespace Projects.Tests
{
  public class ProjectBuildTests
  {
    /// <summary> A project saved from a host of this version, as one loaded from its file is. </summary>
    sealed class HostedProject : Rhino3DProject
    {
      public HostedProject(Rhino3DProjectSettings settings) : base(Guid.NewGuid(), settings) { Host = new Host("Rhino3D", new Version(8, 11)); }
    }

    sealed class Progress : IProgress<ProgressReport>
    {
      public void Report(ProgressReport value) { }
    }

    static Rhino3DProject Project(string folder)
    {
      var project = new HostedProject(new Rhino3DProjectSettings(Rhino3DProject.CreateBuildTarget(8), null) { BuildPath = new Uri(Path.Combine(folder, "build") + "/") });
      project.Identity.Name = "BoxTools";
      project.Identity.Url = new Uri("https://example.org/boxtools");
      project.Identity.Publisher = new PublisherIdentity("ada@example.org", "Ada", null, null, null, null, null);
      // Two commands in two languages, C# and Python, each of which is expected to become its own
      // ProjectCommand_ type.
      project.Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, Languages.Script(folder, "MakeBox.cs", "// box")));
      project.Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, Languages.Script(folder, "CountThings.py", "print(1)")));
      return project;
    }

    [Fact]
    public void AProjectBuildsIntoAPluginAssemblyAPackageAndASolution()
    {
      var folder = Languages.Folder();
      var project = Project(folder);

      project.Build(project.Host, project.Settings.BuildTarget, new Progress());

      var output = Path.Combine(folder, "build", "rh8");
      var rhp = Path.Combine(output, "BoxTools.rhp");
      var types = AssemblyDefinition.ReadAssembly(rhp).MainModule.Types.Select(t => t.Name).ToArray();
      Assert.Contains("ProjectPlugin", types);
      // The count of 2 matches the two added commands, so commands are generated for both
      // languages.
      Assert.Equal(2, types.Count(t => t.StartsWith("ProjectCommand_")));

      var yak = Assert.Single(Directory.GetFiles(output, "*.yak"));
      // Only the .rhp entries and the manifest are compared, and they are sorted, so other package
      // contents and the entry order in the zip do not matter.
      using (var package = ZipFile.OpenRead(yak))
        Assert.Equal(new[] { "BoxTools.rhp", "manifest.yml" }, package.Entries.Select(e => e.FullName).Where(n => n.EndsWith(".rhp") || n == "manifest.yml").OrderBy(n => n));
      // The solution is searched for recursively under src, because its exact subfolder is not
      // fixed here.
      Assert.NotEmpty(Directory.GetFiles(Path.Combine(output, "src"), "*.sln", SearchOption.AllDirectories));
    }

    // A project made in the editor has no url: it builds, and its package names none.
    [Fact]
    public void AProjectWithoutAUrlIsBuiltAndPackaged()
    {
      var folder = Languages.Folder();
      var project = Project(folder);
      // Clears the url that Project had set, so the build runs with no url at all.
      project.Identity.Url = null;

      project.Build(project.Host, project.Settings.BuildTarget, new Progress());

      var yak = Assert.Single(Directory.GetFiles(Path.Combine(folder, "build", "rh8"), "*.yak"));
      // The manifest must carry no url key at all, rather than an empty one.
      using (var package = ZipFile.OpenRead(yak))
      using (var manifest = new StreamReader(package.GetEntry("manifest.yml").Open()))
        Assert.DoesNotContain("url:", manifest.ReadToEnd());
    }

    [Fact]
    public void AProjectSavedWithoutAHostIsNotBuilt()
    {
      // A plain Rhino3DProject whose Host is never set; passing a host to Build does not make up
      // for that.
      var project = new Rhino3DProject(Guid.NewGuid(), new Rhino3DProjectSettings(Rhino3DProject.CreateBuildTarget(8), null));
      Assert.Throws<ProjectBuildException>(() => project.Build(new Host("Rhino3D", new Version(8, 11)), project.Settings.BuildTarget, new Progress()));
    }
  }
}
