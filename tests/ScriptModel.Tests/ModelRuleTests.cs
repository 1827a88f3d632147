/*
 * Checks rules of the script model. Parameter specs treat missing or whitespace texts as absent,
 * tagged descriptions treat an unset optional flag as optional, and Script turns null text and
 * title into defaults. It also covers that a script with no language is not cached, where script
 * storage is found, and how ScriptStream captures, passes on and resets output.
 */
using System;
using System.IO;
using System.Text;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.Rhino3D.GH;
using Xunit;

namespace ScriptModel.Tests
{
  public class ModelRuleTests
  {
    /// <summary>
    /// A concrete Script with a public constructor, so the rules of the base class can be tested
    /// directly.
    /// </summary>
    sealed class TestScript : Script
    {
      public TestScript() { }
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("", false)]
    [InlineData("  \t", false)]
    [InlineData("Radius", true)]
    public void ParamSpecCountsWhitespaceAsAbsent(string text, bool present)
    {
      // The same text is passed as pretty name and description, and no access is given, so
      // HasAccess stays false.
      var spec = new ScriptParamSpec("r", ParamType.Any, text, text);
      Assert.Equal(present, spec.HasPrettyName);
      Assert.Equal(present, spec.HasDescription);
      Assert.False(spec.HasAccess);
    }

    [Theory]
    [InlineData(null, "Radius (Optional)")]
    [InlineData(true, "Radius (Optional)")]
    [InlineData(false, "Radius")]
    public void TaggedDescriptionTakesUnsetOptionalAsOptional(bool? optional, string tagged)
    {
      // A null isOptional is treated like true, so only false leaves the "(Optional)" tag off.
      var param = new ScriptParam("r", typeof(double), "R", "Radius", ScriptParamAccess.Item, isOptional: optional);
      Assert.Equal(tagged, param.GetTaggedDescription());
    }

    [Fact]
    public void ScriptKeepsTextAndTitleOutOfNull()
    {
      // Null values fall back to an empty text and to Code.DefaultTitle, and every script gets a
      // non-empty Id.
      var script = new TestScript { Text = null, Title = null };
      Assert.Equal(string.Empty, script.Text);
      Assert.Equal(Code.DefaultTitle, script.Title);
      Assert.NotEqual(Guid.Empty, script.Id);
    }

    [Fact]
    public void ScriptOfNoLanguageIsNotCached()
    {
      var script = new TestScript { Text = "a = 1" };
      // No language spec is set on the script, so caching fails, gives no code and explains why in
      // the diagnosis.
      Assert.False(script.TryCacheCode(new Uri("rhinocode:///grasshopper/"), out var code, out var diagnosis));
      Assert.Null(code);
      Assert.Contains(diagnosis, d => d.Message == "Can not determine input code language");
    }

    [Fact]
    public void ScriptStorageIsFoundThroughTheRuntimeStorageSites()
    {
      var script = new TestScript { Text = "print('hi')" };
      // The storage uri is the base uri plus the script Id in lower case, and the runtime storage
      // sites can find it.
      var storage = ScriptStorageSite.CreateStorage(new Uri("rhinocode:///grasshopper/component/"), script);

      Assert.Equal(new Uri($"rhinocode:///grasshopper/component/{script.Id.ToString().ToLower()}"), storage.Uri);
      Assert.True(RhinoCode.StorageSites.Exists(storage.Uri));
      Assert.False(RhinoCode.StorageSites.Exists(new Uri($"rhinocode:///grasshopper/component/{Guid.NewGuid()}")));
      Assert.Equal("print('hi')", StorageCharData.GetCharacters(storage.Load().Data, null));
    }

    [Fact]
    public void ScriptStreamCapturesPassesOnAndResets()
    {
      var other = new MemoryStream();
      // Writes go through to the inner stream and are also kept as text in Contents.
      var stream = new ScriptStream(other);
      var bytes = Encoding.UTF8.GetBytes("out");
      stream.Write(bytes, 0, bytes.Length);

      Assert.Equal("out", stream.Contents);
      Assert.Equal(bytes, other.ToArray());

      stream.Reset();
      // After Reset only the new two bytes are captured, giving "ou".
      stream.Write(bytes, 0, 2);
      Assert.Equal("ou", stream.Contents);
    }
  }
}
