/*
 * Places a C# Script component around a script body, sets its x and y inputs, solves it, and
 * checks its outputs and runtime messages. Output 0 ("out") collects what Print writes, and output
 * 1 is the script's variable a. With a script input switched on, that input takes index 0 and
 * shifts x to index 1.
 */
using Grasshopper.Kernel;
using RhinoCodePluginGH.Components;
using RhinoCodePluginGH.Parameters;
using RhinoCodePluginGH.Types;
using Xunit;

namespace PluginGH.Tests
{
  /// <summary>The C# Script component solving its script on a document.</summary>
  public class ScriptComponentTests
  {
    static GH_Component Component(string body, object x, object y)
    {
      // The body is wrapped by Nodes.CSharp, and the component is placed on a document before its
      // inputs are set.
      var component = (GH_Component)Nodes.Place(CSharpComponent.Create("C#", Nodes.CSharp(body)));
      Nodes.Set(component.Params.Input[0], x);
      Nodes.Set(component.Params.Input[1], y);
      Nodes.Solve(component);
      return component;
    }

    [Fact]
    public void TheScriptComputesIntoItsOutputAndPrintsIntoOut()
    {
      var component = Component("a = (int)x * (int)y; Print(\"product is \" + a);", 6, 7);

      Assert.Equal(new[] { "out", "a" }, new[] { component.Params.Output[0].NickName, component.Params.Output[1].NickName });
      // 6 * 7 gives 42, read back as text from branch 0.
      Assert.Equal(new[] { "42" }, Nodes.Items(component.Params.Output[1], 0));
      Assert.Equal(new[] { "product is 42" }, Nodes.Items(component.Params.Output[0], 0));
      Assert.Empty(Nodes.Errors(component));
    }

    [Fact]
    public void AScriptInputHoldingNoCodeRunsNothing()
    {
      var component = (CSharpComponent)Nodes.Place(CSharpComponent.Create("C#", Nodes.CSharp("a = x;")));
      // Turns input 0 into a script parameter, so x moves to input 1, which is why 6 goes there.
      component.UsingScriptInputParam = true;
      ((ScriptParam)component.Params.Input[0]).SetPersistentData(new ScriptType());
      Nodes.Set(component.Params.Input[1], 6);

      Nodes.Solve(component);

      // Every output item is null, because the empty ScriptType carries no code to run.
      Assert.All(Nodes.Items(component.Params.Output[1], 0), Assert.Null);
    }

    [Fact]
    public void AnErrorInTheScriptShowsAsAnErrorMessage()
    {
      var component = Component("a = (int)x / (int)y;", 6, 0);

      // Dividing 6 by 0 as ints throws, and the exception's message reaches the component's
      // errors.
      Assert.Contains(Nodes.Errors(component), m => m.Contains("Attempted to divide by zero"));
    }
  }
}
