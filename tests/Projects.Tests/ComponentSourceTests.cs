/*
 * Checks that a component source built over a saved node-editor document lists its C# script
 * components, keeps per-script settings through a JSON round trip, and builds only the scripts
 * that are not excluded into a component assembly. Document writes each test document to disk as
 * an XML archive. A DocumentCode whose Uri points at that file is then handed to
 * Rhino3DComponentSource. The static constructor registers DocumentLanguage before any test runs,
 * so the runtime can resolve the document's language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Mono.Cecil;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Text;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.Projects;
using Xunit;

namespace Projects.Tests
{
  public class ComponentSourceTests
  {
    /// <summary> The node-editor document language as the runtime registers it (its codes are not run here). </summary>
    sealed class DocumentLanguage : Language<Code>
    {
      public override LanguageIdentity Id { get; } = new LanguageIdentity("Grasshopper", "test.gh.grasshopper", new Version(1, 0));
      public override IEnumerable<ILanguageSpecifier> Specifiers { get; } = Array.Empty<ILanguageSpecifier>();
      public override LanguageStoredLibrary CreateLibrary(Uri uri) => throw new NotSupportedException();
      public override LanguageSourceLibrary CreateLibrary(string name) => throw new NotSupportedException();
      public override Code CreateCode() => throw new NotSupportedException();
    }

    /// <summary> A document file open in the editor. </summary>
    sealed class DocumentCode : ICode
    {
      public Guid Id { get; } = Guid.NewGuid();
      public Uri Uri { get; set; }
      public string Title => Path.GetFileName(Uri.LocalPath);
      public TextContainer Text { get; } = new TextContainer(string.Empty);
      public LanguageSpec LanguageSpec => ScriptSpecs.Grasshopper1;
      public Guid EnvironId => Guid.Empty;
      public IEnumerable<Param> Inputs => Enumerable.Empty<Param>();
      public IEnumerable<Param> Outputs => Enumerable.Empty<Param>();
    }

    static ComponentSourceTests()
    {
      // Registration is guarded so that a language already present in the registry is not added a
      // second time.
      if (!RhinoCode.Languages.Contains<DocumentLanguage>())
        RhinoCode.Languages.Register(new DocumentLanguage());
    }

    /// <summary> A document of two C# script components, one of them without a script, as the node editor saves it. </summary>
    static Uri Document(string folder, params ScriptTemplate[] scripts)
    {
      var archive = new GH_Archive();
      var objects = archive.CreateTopLevelNode("Definition").CreateChunk("DefinitionObjects");
      for (int i = 0; i < scripts.Length; i++)
      {
        var obj = objects.CreateChunk("Object", i);
        obj.SetString("GUID", GH_ArchiveIO.GH1ScriptComponentCSharp.ToString());
        obj.CreateChunk("Container").SetScript("Script", scripts[i]);
      }
      var path = Path.Combine(folder, "Shapes.ghx");
      File.WriteAllText(path, archive.Serialize_Xml());
      return new Uri(path);
    }

    /// <summary>
    /// NickName is the first three characters of the title, for example "Offset" gives "Off". A
    /// title shorter than three characters makes Substring throw ArgumentOutOfRangeException.
    /// </summary>
    static ScriptTemplate Script(string title, string text) => new ScriptTemplate(text) { Id = Guid.NewGuid(), Title = title, LanguageSpec = LanguageSpec.CSharp, NickName = title.Substring(0, 3) };

    [Fact]
    public void ComponentScriptsKeepTheSettingsTheProjectHoldsForThem()
    {
      var folder = Languages.Folder();
      // The second script holds only whitespace, and the next assertion expects it not to be
      // listed at all.
      var source = new Rhino3DComponentSource(new DocumentCode { Uri = Document(folder, Script("Offset", "A = x;"), Script("Empty", "  ")) });

      // Any matches the one C# script while Python3 matches none, which shows that the filter goes
      // by each script's language.
      var script = Assert.Single(source.GetScripts(LanguageSpec.Any));
      Assert.Equal("Offset", script.Name);
      Assert.Empty(source.GetScripts(LanguageSpec.Python3));

      script.SubCategory = "Curves";
      script.Exposure = ScriptExposure.excluded;
      // The edited settings are pushed back into the source before it is serialized, so the round
      // trip below reads them from the JSON rather than from the script object.
      source.SetScriptData(script);
      // The source is written and read as the base Rhino3DProjectCode type, yet IsType requires a
      // Rhino3DComponentSource to come back.
      var json = JsonStream.Write<Rhino3DProjectCode>(source);
      var saved = JsonStream.Read<Rhino3DProjectCode>(json);

      var again = Assert.Single(Assert.IsType<Rhino3DComponentSource>(saved).GetScripts(LanguageSpec.Any));
      Assert.Equal(("Curves", ScriptExposure.excluded), (again.SubCategory, again.Exposure));
      // Written by its own name, not by the alias the edit panels use for it (Deleted).
      Assert.Contains("\"excluded\"", json);
    }

    sealed class HostedProject : Rhino3DProject
    {
      /// <summary>
      /// A host is set because Build throws ProjectBuildException for a project without one.
      /// </summary>
      public HostedProject(Rhino3DProjectSettings settings) : base(Guid.NewGuid(), settings) { Host = new Host("Rhino3D", new Version(8, 11)); }
      /// <summary>
      /// Adds the source straight to the base class's code list, which the build below picks up.
      /// </summary>
      public void AddSource(Rhino3DComponentSource source) => m_codes.Add(source);
    }

    [Fact]
    public void ComponentScriptsBuildIntoANodeEditorPluginLeavingExcludedOnesOut()
    {
      var folder = Languages.Folder();
      // The trailing slash makes BuildPath a folder URI, so relative resolution goes inside
      // "build" rather than replacing it.
      var project = new HostedProject(new Rhino3DProjectSettings(Rhino3DProject.CreateBuildTarget(8), null) { BuildPath = new Uri(Path.Combine(folder, "build") + "/") });
      project.Identity.Name = "Shapes";
      project.Identity.Url = new Uri("https://example.org/shapes");
      project.Identity.Publisher = new PublisherIdentity("ada@example.org", "Ada", null, null, null, null, null);
      var source = new Rhino3DComponentSource(new DocumentCode { Uri = Document(folder, Script("Offset", "A = x;"), Script("Loft", "A = y;")) });
      // Only Loft is excluded, which leaves Offset as the one script to build.
      var loft = source.GetScripts(LanguageSpec.Any).Single(s => s.Name == "Loft");
      loft.Exposure = ScriptExposure.excluded;
      source.SetScriptData(loft);
      project.AddSource(source);

      project.Build(project.Host, project.Settings.BuildTarget, new Progress<ProgressReport>());

      // The assembly is named after the identity name plus ".Components.gha" and written under the
      // rh8 folder for build target 8.
      var gha = Path.Combine(folder, "build", "rh8", "Shapes.Components.gha");
      var types = AssemblyDefinition.ReadAssembly(gha).MainModule.Types.Select(t => t.Name).ToArray();
      Assert.Contains("AssemblyInfo", types);
      // Besides the shared ProjectComponent_Base, exactly one generated component type must exist,
      // which is Offset's; the excluded Loft is left out.
      Assert.Single(types, t => t.StartsWith("ProjectComponent_") && t != "ProjectComponent_Base");
      // A project that holds only a component source produces no .rhp plug-in.
      Assert.False(File.Exists(Path.Combine(folder, "build", "rh8", "Shapes.rhp")));
    }
  }
}
