/*
 * Tests the assert-true parameter fed from a boolean parameter. The assertion passes only when
 * every item is true. Each false item is reported with its location, and receiving no data at all
 * is an error of its own. After solving, the parameter's own data is the pass result as a single
 * item.
 */
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using RhinoCodePluginGH.Parameters.UnitTest;
using Xunit;

namespace PluginGH.Tests
{
  /// <summary>The assert-true parameter on a document, wired to a boolean parameter holding the values (in branch {0}, then {0;1}).</summary>
  public class UnitTestAssertTrueTests
  {
    /// <summary>
    /// Each error names the branch path with the item index appended: the false value at index 1 of
    /// {0} gives "{0;1}", and the one at index 0 of {0;1} gives "{0;1;0}".
    /// </summary>
    [Theory]
    [InlineData(new[] { true, true }, new[] { true }, true, new string[0])]
    [InlineData(new[] { true, false }, new[] { false }, false, new[] { "Expected True, Received False - {0;1}", "Expected True, Received False - {0;1;0}" })]
    [InlineData(new bool[0], new bool[0], false, new[] { "No Data" })]
    public void TheAssertionPassesOnlyWhenEveryItemIsTrue(bool[] first, bool[] second, bool pass, string[] errors)
    {
      var document = Nodes.Document();
      var source = new Param_Boolean();
      source.PersistentData.AppendRange(first.Select(v => new GH_Boolean(v)), new GH_Path(0));
      source.PersistentData.AppendRange(second.Select(v => new GH_Boolean(v)), new GH_Path(0, 1));
      document.AddObject(source, false);
      var assert = new UnitTestAssertTrue();
      assert.AddSource(source);
      document.AddObject(assert, false);

      document.NewSolution(false);

      Assert.Equal(pass, assert.AssertTrue);
      Assert.Equal(errors, Nodes.Errors(assert));
      // The result comes out as bool.ToString text, "True" or "False", in branch {0}.
      Assert.Equal(new[] { pass.ToString() }, Nodes.Items(assert, 0));
    }
  }
}
