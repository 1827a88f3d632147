using GH_IO.Serialization;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.GH1.IO;
using Xunit;

namespace ScriptModel.Tests
{
  public class ArchiveTests
  {
    [Theory]
    [InlineData("*.*.python", "3")]
    [InlineData("*.*.csharp", null)]
    public void LanguageSpecIsKeptInAnArchiveChunk(string taxon, string version)
    {
      var spec = new LanguageSpec(taxon, version);
      var archive = new GH_Archive();
      archive.CreateTopLevelNode("Component").SetLanguageSpec("LanguageSpec", spec);
      var copy = new GH_Archive();
      copy.Deserialize_Xml(archive.Serialize_Xml());

      var read = LanguageSpec.Any;
      Assert.True(copy.GetRootNode.TryGetLanguageSpec("LanguageSpec", ref read));
      Assert.Equal(spec, read);
      Assert.False(copy.GetRootNode.TryGetLanguageSpec("Missing", ref read));
      Assert.Equal(spec, read);
    }
  }
}
