using System;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Rhino3D.Projects;
using Xunit;

namespace Host.Tests
{
  public class ComponentProjectTests
  {
    static ComponentProjectTests()
    {
      StartProgram.Once();
    }

    // A definition of one C# Script component (inputs x and y, output a), as the node editor saves it.
    static string Definition(string folder)
    {
      var script = new ScriptTemplate(new Template(LanguageSpec.CSharp, "a = (int)x * (int)y;")
      {
        Title = "Times",
        Inputs = new Param[] { new ScriptParam("x", typeof(object), "x", "", ScriptParamAccess.Item), new ScriptParam("y", typeof(object), "y", "", ScriptParamAccess.Item) },
        Outputs = new Param[] { new ScriptParam("a", typeof(object), "a", "", ScriptParamAccess.Item) },
      }) { Id = Guid.NewGuid(), NickName = "Tim" };
      var archive = new GH_Archive();
      var obj = archive.CreateTopLevelNode("Definition").CreateChunk("DefinitionObjects").CreateChunk("Object", 0);
      obj.SetString("GUID", GH_ArchiveIO.GH1ScriptComponentCSharp.ToString());
      obj.CreateChunk("Container").SetScript("Script", script);
      var path = Path.Combine(folder, "Times.ghx");
      File.WriteAllText(path, archive.Serialize_Xml());
      return path;
    }

    // The project is made as the editor makes one: the definition added under its Components path, built for version 8.
    [Fact]
    public void AComponentProjectsLibraryLoadsAndItsComponentSolves()
    {
      var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      var project = new Rhino3DProjectEditable();
      project.Identity.Name = "Arith";
      project.Identity.Url = new Uri("https://example.org/arith");
      project.Settings.BuildPath = new Uri(Path.Combine(folder, "build") + "/");
      var components = project.Traverse(project.GetPaths().Single()).GetPaths().OfType<Rhino3DProjectPath>().Single(p => p.Id == Rhino3DProject.GrasshopperPathId);
      project.Add(components, new Rhino3DProjectCode(new Uri(Definition(folder))));
      project.Build(project.Host, project.Settings.BuildTarget, new Progress<ProgressReport>());
      var gha = Directory.GetFiles(Path.Combine(folder, "build"), "*.gha", SearchOption.AllDirectories).Single();

      var commandLine = new StringWriter();
      var (stdin, stdout) = (Console.In, Console.Out);
      Console.SetIn(new StringReader($"{gha}\nTimes\n\nx=6\ny=7\n\n"));
      Console.SetOut(commandLine);
      try
      {
        Program.RunCommand("LoadPlugIn");
        Program.RunCommand("NodeSolve");
      }
      finally
      {
        Console.SetIn(stdin);
        Console.SetOut(stdout);
      }

      Assert.Contains("a {0}: 42", commandLine.ToString());
    }
  }
}
