/*
 * Checks that a C# Script component written to an archive and read back keeps its script, input
 * names, list access and type hint, and solves to the same result. Solve feeds x the values 1, 2,
 * 3 and y the value 4, and joins the errors, the printed lines and a into one string so that the
 * two components can be compared as one value.
 */
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePluginGH.Components;
using RhinoCodePluginGH.Parameters;
using Xunit;

namespace PluginGH.Tests
{
  /// <summary>The C# Script component written to an archive and read into a new component.</summary>
  public class SaveTests
  {
    static string Solve(GH_Component component)
    {
      Nodes.Set(component.Params.Input[0], 1, 2, 3);
      Nodes.Set(component.Params.Input[1], 4);
      Nodes.Solve(component);
      // The order is errors, then output 0, then output 1, so "sum is 7,7" means no errors, one
      // printed line and a = 7.
      return string.Join(",", Nodes.Errors(component).Concat(Nodes.Items(component.Params.Output[0], 0)).Concat(Nodes.Items(component.Params.Output[1], 0)));
    }

    [Fact]
    public void TheScriptItsParametersAndTypeHintsComeBackAndSolveTheSame()
    {
      var component = (GH_Component)Nodes.Place(CSharpComponent.Create("C#", Nodes.CSharp("a = ((System.Collections.IList)x).Count + (int)y; Print(\"sum is \" + a);")));
      var x = (ScriptVariableParam)component.Params.Input[0];
      var y = (ScriptVariableParam)component.Params.Input[1];
      // With list access x arrives as a three-item list, so Count is 3 and a = 3 + 4 = 7.
      x.Access = GH_ParamAccess.list;
      // The int converter serves as y's type hint; after reading, only its Id is compared.
      Assert.True(Grasshopper1.TryGetConverter(LanguageSpec.CSharp, typeof(int), out var converter));
      y.Converter = converter;
      var solved = Solve(component);

      var reopened = Nodes.Place(new CSharpComponent());
      // Saved writes the component to an archive and reads it back through XML, as a saved
      // document would hold it.
      reopened.Read(Nodes.Saved(component));

      Assert.Equal("sum is 7,7", solved);
      Assert.Equal(new[] { "x", "y" }, reopened.Params.Input.Select(p => p.NickName));
      Assert.Equal(GH_ParamAccess.list, reopened.Params.Input[0].Access);
      Assert.Equal(converter.Id.Id, ((ScriptVariableParam)reopened.Params.Input[1]).Converter.Id.Id);
      Assert.Equal(solved, Solve(reopened));
    }
  }
}
