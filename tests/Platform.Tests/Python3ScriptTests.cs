using EtoHeadless;
using RhinoCodePlatform.Rhino3D.Languages;
using Xunit;

namespace Platform.Tests
{
  public class Python3ScriptTests
  {
    public Python3ScriptTests()
    {
      HeadlessPlatform.Initialize();
    }

    // A variable set on the engine is there to read back before any run; an unknown one is not.
    [Fact]
    public void VariablesAreReadBack()
    {
      var script = new Python3Script();

      script.SetVariable("count", 3);

      Assert.True(script.ContainsVariable("count"));
      Assert.Equal(3, script.GetVariable("count"));
      Assert.False(script.ContainsVariable("other"));
      Assert.Null(script.GetVariable("other"));
    }
  }
}
