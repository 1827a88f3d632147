/*
 * Tests the Deconstruct Script and Deconstruct Script Library components. A script is given as
 * text or as a file path, and a relative path is resolved against the saved document's file. A
 * library is given as a folder path or as a library value. The static constructor writes two C#
 * files into a temp folder shared by every test. Deconstruct places a string parameter and the
 * component on one document, wires them together and solves, and the outputs and errors are then
 * read through Nodes.
 */
using System;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using RhinoCodePluginGH.Components;
using RhinoCodePluginGH.Parameters;
using RhinoCodePluginGH.Types;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using Xunit;

namespace PluginGH.Tests
{
  /// <summary>The script and library deconstruct components, fed by a text parameter wired to their script or library input.</summary>
  public class DeconstructTests
  {
    /// <summary>
    /// The GUID gives each test run a folder of its own. The field is static, so the folder is
    /// created once by the static constructor.
    /// </summary>
    static readonly string s_folder = Path.Combine(Path.GetTempPath(), "plugingh-" + Guid.NewGuid().ToString("N"));

    static DeconstructTests()
    {
      // This also creates s_folder, because CreateDirectory makes any missing parent folders.
      Directory.CreateDirectory(Path.Combine(s_folder, "lib"));
      File.WriteAllText(Path.Combine(s_folder, "lib", "area.cs"), "// area\n");
      File.WriteAllText(Path.Combine(s_folder, "lib", "volume.cs"), "// volume\n");
    }

    /// <summary>The component on a document (saved at documentPath when one is given), its input wired to a text parameter holding the text, read as a path when asked to.</summary>
    static T Deconstruct<T>(string text, bool asPath, string documentPath = null) where T : GH_Component, new()
    {
      // With no documentPath the document's FilePath is empty, so it counts as unsaved and a
      // relative path cannot be resolved.
      var document = Nodes.Document(documentPath);
      var source = new Param_String();
      source.SetPersistentData(text);
      document.AddObject(source, false);
      var component = new T();
      var archive = new GH_Archive();
      // TreatInputAsPath is restored by reading an archive node into the input, in the same way a
      // saved document sets it.
      archive.CreateTopLevelNode("Param").SetBoolean("TreatInputAsPath", asPath);
      component.Params.Input[0].Read(archive.GetRootNode);
      // A script component's first input is a ScriptParam and a library component's is a
      // ScriptLibraryParam; any other type makes the cast below throw.
      if (component.Params.Input[0] is ScriptParam script)
        script.AddSource(source);
      else
        ((ScriptLibraryParam)component.Params.Input[0]).AddSource(source);
      document.AddObject(component, false);
      // The document is solved once here, so the outputs are filled when this method returns.
      document.NewSolution(false);
      return component;
    }

    [Theory]
    [InlineData("#! csharp\n// text\n", false, null, "// text")]
    [InlineData("lib/area.cs", true, "doc.gh", "// area")]
    public void AScriptGivenAsTextOrPathIsDeconstructed(string input, bool asPath, string documentName, string text)
    {
      // In the path case both the input and the document are placed under s_folder, for example
      // "lib/area.cs" becomes <s_folder>/lib/area.cs next to <s_folder>/doc.gh.
      var component = Deconstruct<DeconstructScript>(asPath ? Path.Combine(s_folder, input) : input, asPath, documentName == null ? null : Path.Combine(s_folder, documentName));

      Assert.Empty(Nodes.Errors(component.Params.Input[0]));
      // Output 1 is checked for the language name and output 3 for the script's text.
      Assert.Contains("csharp", Nodes.Items(component.Params.Output[1], 0)[0]);
      Assert.Contains(text, Nodes.Items(component.Params.Output[3], 0)[0]);
    }

    [Fact]
    public void ARelativeScriptPathResolvesAgainstTheSavedDocument()
    {
      // With the document saved at <s_folder>/doc.gh, "lib/area.cs" resolves to the file written
      // by the static constructor.
      var component = Deconstruct<DeconstructScript>("lib/area.cs", true, Path.Combine(s_folder, "doc.gh"));

      Assert.Equal(new string[0], Nodes.Errors(component.Params.Input[0]));
      Assert.Contains("// area", Nodes.Items(component.Params.Output[3], 0)[0]);
    }

    [Fact]
    public void ARelativeScriptPathWithNoSavedDocumentIsAnError()
    {
      var component = Deconstruct<DeconstructScript>("lib/area.cs", true);

      // The same failure shows up twice: once on the input parameter with the reason, and once on
      // the component itself.
      Assert.Contains("Provided path is relative, but this Grasshopper document is not yet saved to disk.", Nodes.Errors(component.Params.Input[0]));
      Assert.Contains("Failed to collect input script", Nodes.Errors(component));
    }

    [Fact]
    public void ALibraryGivenAsAFolderPathTakesItsLanguageFromTheFolder()
    {
      var component = Deconstruct<DeconstructScriptLibrary>(Path.Combine(s_folder, "lib"), true);

      Assert.Empty(Nodes.Errors(component.Params.Input[0]));
      // The folder comes out on output 0 as the string form of its file Uri.
      Assert.Equal(new[] { new Uri(Path.Combine(s_folder, "lib")).ToString() }, Nodes.Items(component.Params.Output[0], 0));
      Assert.Contains("csharp", Nodes.Items(component.Params.Output[1], 0)[0]);
    }

    [Fact]
    public void ALibrarysScriptsComeOutAsScripts()
    {
      // This library is built in memory from script text, so no files are involved; each script
      // starts with the "#! csharp" line.
      var library = new Grasshopper1ScriptLibrary(LanguageSpec.CSharp);
      library.Add(new Grasshopper1Script("#! csharp\n// area\n"));
      library.Add(new Grasshopper1Script("#! csharp\n// volume\n"));
      var component = Nodes.Place(new DeconstructScriptLibrary());
      ((ScriptLibraryParam)component.Params.Input[0]).SetPersistentData(new ScriptLibraryType(library));

      Nodes.Solve(component);

      // Split('\n')[1] takes each script's second line, after the "#! csharp" header, and the
      // order shows the scripts come out in the order they were added.
      Assert.Equal(new[] { "// area", "// volume" }, Nodes.Items(component.Params.Output[2], 0).Select(s => s.Split('\n')[1]));
    }
  }
}
