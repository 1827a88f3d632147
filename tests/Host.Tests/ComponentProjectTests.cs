using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Runtime.Code;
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

    // A definition of one C# Script component as the node editor saves it: the component's state is the one NodeSave
    // wrote into sum.ghx (inputs x and y, outputs out and a), its body and its script's title edited.
    static string Definition(string folder)
    {
      var state = Path.Combine(folder, "state.ghx");
      var sum = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(ComponentProjectTests).Assembly.Location), "sum.ghx"));
      File.WriteAllText(state, sum.Replace("a = (int)x + (int)y;\\n        Print($\\\"sum is {a}\\\");", "a = (int)x * (int)y + 1000;").Replace("\"title\": \"C#\"", "\"title\": \"Mul\""));
      var component = NodeEditor.Place("C# Script", state);
      NodeEditor.Document.RemoveObject(component, false);
      var document = new GH_Document { FilePath = Path.Combine(folder, "Mul.ghx") };
      document.AddObject(component, false);
      new GH_DocumentIO(document).Save();
      return document.FilePath;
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
      Console.SetIn(new StringReader($"{gha}\nMul\n\nx=6\ny=7\n\n"));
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

      Assert.Contains("a {0}: 1042", commandLine.ToString());
    }
  }
}
