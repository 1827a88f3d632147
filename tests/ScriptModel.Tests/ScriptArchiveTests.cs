/*
 * Checks how GH_ArchiveIO reads Grasshopper document archives built in memory. It covers which
 * objects yield script templates, when a document counts as contextual or as having legacy group
 * params, and how binary archives are told apart from XML text. Document builds the chunk layout
 * the reader walks and round-trips it through XML. Script fills every template field so a
 * read-back can be compared field by field. The last test wraps a contextual document in a
 * ScriptTemplateCTX and parses its text again.
 */
using System;
using System.Linq;
using GH_IO.Serialization;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;
using Xunit;

namespace ScriptModel.Tests
{
  public class ScriptArchiveTests
  {
    // A document archive as GH_ArchiveIO reads it: indexed "Object" chunks naming their component.
    static GH_Archive Document(params (Guid Id, string NickName, ScriptTemplate Script)[] objects)
    {
      var archive = new GH_Archive();
      // Objects hang under Definition/DefinitionObjects, each as an indexed Object chunk. Its GUID
      // names the component type, and its Container chunk carries the nickname and, when given,
      // the script.
      var list = archive.CreateTopLevelNode("Definition").CreateChunk("DefinitionObjects");
      for (int i = 0; i < objects.Length; i++)
      {
        var obj = list.CreateChunk("Object", i);
        obj.SetString("GUID", objects[i].Id.ToString());
        var container = obj.CreateChunk("Container");
        container.SetString("NickName", objects[i].NickName);
        // Objects passed with a null script get no Script entry, so only script components can
        // yield a template.
        if (objects[i].Script is { } script)
          container.SetScript("Script", script);
      }
      // Writing to XML and reading into a fresh archive gives the reader a loaded document rather
      // than the tree that was just built.
      var saved = new GH_Archive();
      saved.Deserialize_Xml(archive.Serialize_Xml());
      return saved;
    }

    /// <summary>
    /// Every field differs from its default, so a field lost in the write and read fails the tuple
    /// comparison.
    /// </summary>
    static ScriptTemplate Script(string text) => new ScriptTemplate(text)
    {
      Id = Guid.NewGuid(), Title = "Offset", LanguageSpec = LanguageSpec.CSharp, NickName = "Off", SubCategory = "Curves", Exposure = ScriptExposure.tertiary,
    };

    [Fact]
    public void ScriptsOfAComponentDocumentAreReadBackWithTheirComponentData()
    {
      var script = Script("return x;");
      // The second object has a random GUID, so it is neither a script component nor contextual;
      // Single then proves it adds no script.
      var doc = Document((GH_ArchiveIO.GH1ScriptComponentCSharp, "Off", script), (Guid.NewGuid(), "Slider", null));

      var read = GH_ArchiveIO.GetScripts(doc).Single();

      // The template's Title comes back as the read script's Name.
      Assert.Equal((script.Id, "Offset", "Off", "Curves", ScriptExposure.tertiary, "return x;"), (read.Id, read.Name, read.NickName, read.SubCategory, read.Exposure, read.Text));
      Assert.True(LanguageSpec.CSharp.Matches(read.LanguageSpec));
      Assert.False(GH_ArchiveIO.HasContextualComponent(doc));
    }

    [Fact]
    public void AContextualDocumentGivesNoComponentScripts()
    {
      // One GH1GetParamNumber object beside a script component makes the document contextual, and
      // then not even the C# component's script is read.
      var doc = Document((GH_ArchiveIO.GH1ScriptComponentCSharp, "Off", Script("x")), (GH_ArchiveIO.GH1GetParamNumber, "radius", null));

      Assert.True(GH_ArchiveIO.HasContextualComponent(doc));
      Assert.Empty(GH_ArchiveIO.GetScripts(doc));
    }

    [Theory]
    [InlineData("RH_IN:radius", true)]
    [InlineData("outputs RH_OUT", true)]
    [InlineData("rh_in", false)]
    public void LegacyGroupParamsAreGroupsMarkedInTheirNickName(string nickName, bool legacy)
    {
      // RH_IN or RH_OUT anywhere in a group's nickname marks it, in upper case only. The same
      // nickname on a non-group object never counts.
      Assert.Equal(legacy, GH_ArchiveIO.HasLegacyGroupParams(Document((GH_ArchiveIO.GH1Group, nickName, null))));
      Assert.False(GH_ArchiveIO.HasLegacyGroupParams(Document((Guid.NewGuid(), nickName, null))));
    }

    [Theory]
    [InlineData("\uFEFF  <Archive/>", false)]
    [InlineData("\u0001\u0002binary", true)]
    public void AnArchiveIsBinaryUnlessItIsXmlText(string content, bool binary)
    {
      // A byte-order mark and spaces before the XML tag still read as text, while leading control
      // characters make it binary. A file that cannot be read gives null instead of either answer.
      Assert.Equal(binary, GH_ArchiveIO.IsBinaryArchive(new StorageCharData(content).Bytes));
      Assert.Null(GH_ArchiveIO.IsBinaryArchive(new Uri("file:///no/such/file.gh")));
    }

    [Fact]
    public void AContextualTemplateKeepsItsDocumentAsText()
    {
      var doc = Document((GH_ArchiveIO.GH1GetParamNumber, "radius", null));
      // The context template keeps the whole document, and its Text must parse back into an
      // archive that is still contextual.
      var ctx = new ScriptTemplateCTX(Guid.NewGuid(), "Doc", doc);

      Assert.True(ctx.IsContextual);
      Assert.True(ScriptSpecs.Grasshopper1.Matches(ctx.LanguageSpec));
      var again = new GH_Archive();
      Assert.True(again.Deserialize_Xml(ctx.Text));
      Assert.True(GH_ArchiveIO.HasContextualComponent(again));
    }
  }
}
