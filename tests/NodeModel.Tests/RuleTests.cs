using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Rhino3D.GH1;
using RhinoCodePlatform.Rhino3D.GH1.Params;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using Xunit;

namespace NodeModel.Tests
{
  /// <summary> The rules the comments of the node-editor model state. </summary>
  public class RuleTests
  {
    /// <summary> A Twice component with one more input per "access:branch sizes" spec (e.g. "item:3,1"), each holding that data. </summary>
    static GH_Component WithInputs(string specs)
    {
      var component = new Twice();
      component.Params.Input.Clear();
      foreach (var spec in specs.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        var parts = spec.Split(':');
        var param = new Param_Number { Access = (GH_ParamAccess)Enum.Parse(typeof(GH_ParamAccess), parts[0]) };
        var sizes = parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        for (int p = 0; p < sizes.Length; p++)
          param.VolatileData.AppendRange(Enumerable.Range(0, sizes[p]).Select(i => new GH_Number(i)), new GH_Path(p));
        component.Params.Input.Add(param);
      }
      return component;
    }

    // Only trees (or nothing): once. No items: the longest list input's branch count (0 when all are empty).
    // Items: per path of item and list inputs the longest item branch (a shorter input reuses its last branch), at least one.
    [Theory]
    [InlineData("", 1)]
    [InlineData("tree:3,2", 1)]
    [InlineData("list:1,1,1;list:4;tree:1,1,1,1,1", 3)]
    [InlineData("list:", 0)]
    [InlineData("item:3,1;list:2,2", 4)]
    [InlineData("item:2;tree:1,1,1,1,1", 2)]
    [InlineData("item:;list:", 1)]
    public void IterationGuesstimateFollowsTheInputs(string inputs, int expected)
    {
      Assert.Equal(expected, WithInputs(inputs).IterationGuesstimate());
    }

    // Goo comes first; Python gets the dynamic converter next and its own string and float in place of the plain ones.
    [Theory]
    [InlineData("csharp", null, "GooConverter BooleanConverter IntConverter StringConverter DoubleConverter ComplexConverter", "StringConverter")]
    [InlineData("python", "3", "GooConverter PythonDynamicConverter BooleanConverter IntConverter PythonStringConverter PythonFloatConverter", "PythonStringConverter")]
    [InlineData("python", "2", "GooConverter PythonDynamicConverter BooleanConverter IntConverter PythonStringConverter PythonFloatConverter", "PythonStringConverter")]
    public void ConvertersComeInTheLanguagesOrder(string family, string version, string head, string stringConverter)
    {
      var spec = new LanguageSpec("*.*." + family, version);

      var converters = Grasshopper1.GetConverters(spec).ToList();

      Assert.Equal(head, string.Join(" ", converters.Take(6).Select(c => c.GetType().Name)));
      Assert.Equal(Grasshopper1.GetConverters().Count() + (family == "python" ? 2 : 1), converters.Count);
      Assert.True(Grasshopper1.TryGetConverter(spec, typeof(string), out var picked));
      Assert.Equal(stringConverter, picked.GetType().Name);
    }

    static GH_Document Document(params IGH_DocumentObject[] objects)
    {
      var doc = new GH_Document();
      foreach (var obj in objects)
        doc.AddObject(obj, false);
      return doc;
    }

    static GH_Group Group(string nickname, IGH_DocumentObject member, float x = 0, float y = 0)
    {
      var group = new GH_Group { NickName = nickname };
      group.AddObject(member.InstanceGuid);
      group.Attributes.Bounds = new System.Drawing.RectangleF(x, y, 10, 10);
      return group;
    }

    // Inputs run top to bottom, and at the same height right to left.
    [Fact]
    public void InputsAreOrderedTopToBottomThenRightToLeft()
    {
      var a = new Param_Number { NickName = "a" };
      var b = new Param_Number { NickName = "b" };
      var c = new Param_Number { NickName = "c" };
      var doc = Document(a, b, c, Group("RH_IN", a, 0, 10), Group("RH_IN", b, 0, 0), Group("RH_IN", c, 5, 0));

      Assert.Equal(new[] { "c", "b", "a" }, Grasshopper1.GetInputs(doc).Select(p => p.Name));
    }

    // "RH_IN: name" (exactly one colon) names a lone parameter, or picks the component input of that nickname; otherwise every input comes.
    [Theory]
    [InlineData("RH_IN", false, "n,m")]
    [InlineData("RH_IN: m", false, "m")]
    [InlineData("RH_IN:zz", false, "")]
    [InlineData("RH_IN:a:m", false, "n,m")]
    [InlineData("RH_IN: radius", true, "radius")]
    [InlineData("RH_IN", true, "x")]
    public void GroupNamesOverrideParameterNames(string nickname, bool loneParam, string expected)
    {
      var component = WithInputs("item:1;item:1");
      component.Params.Input[0].NickName = "n";
      component.Params.Input[1].NickName = "m";
      var param = new Param_Number { NickName = "x" };
      IGH_DocumentObject member = loneParam ? param : component;
      var doc = Document(member, Group(nickname, member));

      Assert.Equal(expected, string.Join(",", Grasshopper1.GetInputs(doc).Select(p => p.Name)));
    }

    // Every item is mapped exactly once into its own slot, whatever the slicing over the workers.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(10)]
    [InlineData(37)]
    public void RunOldMapsEveryItemOnceInOrder(int count)
    {
      var calls = 0;
      var data = Enumerable.Range(0, count).Cast<object>().ToList();

      var result = Grasshopper1ScriptHelpers.RunOld(o => { Interlocked.Increment(ref calls); return (int)o * 10; }, data, false);

      Assert.Equal(data.Select(o => (object)((int)o * 10)), result);
      Assert.Equal(count, calls);
    }

    // Flattening spreads enumerable results (a string into its characters) and drops nulls; no data gives null.
    [Fact]
    public void RunOldFlattensResults()
    {
      var result = Grasshopper1ScriptHelpers.RunOld(o => o is 1 ? null : o, new object[] { "ab", 1, new[] { 2, 3 } }, true);

      Assert.Equal(new object[] { 'a', 'b', 2, 3 }, result);
      Assert.Null(Grasshopper1ScriptHelpers.RunOld(o => o, new object[0], true));
    }

    // Both ends of a range are inclusive; null and values of another kind break it.
    [Theory]
    [InlineData(1, true)]
    [InlineData(5, true)]
    [InlineData(0, false)]
    [InlineData(6, false)]
    [InlineData(3.0, false)]
    [InlineData(null, false)]
    public void IntegerRangeHoldsItsEnds(object value, bool satisfies)
    {
      var constraint = new GH_IntegerConstraint(1, 5);

      Assert.Equal(satisfies, constraint.Satisfies(value));
      Assert.Equal("Range: 1 to 5", constraint.ToString());
    }

    [Theory]
    [InlineData(0.5, true)]
    [InlineData(1.5, true)]
    [InlineData(0.49, false)]
    [InlineData(1.51, false)]
    public void NumberRangeHoldsItsEnds(double value, bool satisfies)
    {
      Assert.Equal(satisfies, new GH_NumberConstraint(0.5, 1.5).Satisfies(value));
    }

    // A value of the parameter's goo passes as is, others are cast, null passes as a null item; a tree keeps its paths.
    [Fact]
    public void GooConstraintCastsToTheParametersGoo()
    {
      var constraint = new GH_GooConstraint(new Param_Integer());
      var goo = new GH_Integer(4);
      var tree = new GH_Structure<IGH_Goo>();
      tree.AppendRange(new IGH_Goo[] { goo }, new GH_Path(2));

      Assert.True(constraint.TryCreateData(new object[] { goo, 7, null }, out var data));
      Assert.Same(goo, data.get_Branch(new GH_Path(0))[0]);
      Assert.Equal(7, ((GH_Integer)data.get_Branch(new GH_Path(0))[1]).Value);
      Assert.Null(data.get_Branch(new GH_Path(0))[2]);
      Assert.False(constraint.TryCreateData("seven", out _));
      Assert.True(constraint.TryCreateData(tree, out var kept));
      Assert.Equal(new[] { new GH_Path(2) }, kept.Paths);
    }

    /// <summary> Component attributes showing whether the progress bar is up. </summary>
    class ProgressProbe : GH_ScriptComponentAttributes<GH_Component>
    {
      public ProgressProbe() : base(new Twice()) { }

      public bool BarShown => m_hasprogress;
    }

    // The bar shows only strictly between 0 and 1.
    [Theory]
    [InlineData(0f, false)]
    [InlineData(0.01f, true)]
    [InlineData(0.99f, true)]
    [InlineData(1f, false)]
    [InlineData(-0.5f, false)]
    [InlineData(1.5f, false)]
    public void ProgressBarShowsStrictlyBetweenZeroAndOne(float progress, bool shown)
    {
      var probe = new ProgressProbe();

      Assert.True(probe.ShowProgress(progress, "step"));
      Assert.Equal(shown, probe.BarShown);
    }

    // The same progress and message again does nothing: no change reported, no listener told.
    [Fact]
    public void RepeatedProgressDoesNothing()
    {
      var attributes = new GH_ScriptComponentAttributes(new Twice());
      var told = new List<float>();
      attributes.Progress += (s, p, m) => told.Add(p);

      Assert.True(attributes.ShowProgress(0.5f, "a"));
      Assert.False(attributes.ShowProgress(0.5f, "a"));
      Assert.True(attributes.ShowProgress(0.5f, "b"));
      Assert.True(attributes.ShowProgress(0.7f, "b"));

      Assert.Equal(new[] { 0.5f, 0.5f, 0.7f }, told);
    }
  }
}
