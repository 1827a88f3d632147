/*
 * Tests reading C# Script component states written by older archive versions. Legacy
 * Param_ScriptVariable inputs, the marshalling flags and guid marshalling come back differently
 * depending on the ScriptComponentVersion entry. Archive builds a component, swaps its parameters
 * for the given ones, writes it with the legacy marshalling entries set false and the version set
 * or removed, and passes it through XML. Each test then reads that state into a new component and
 * checks what it became.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using RhinoCodePluginGH.Components;
using RhinoCodePluginGH.Parameters;
using Xunit;

namespace PluginGH.Tests
{
  /// <summary>C# Script component states written by older archive versions, read into a new component.</summary>
  public class UpgradeTests
  {
    /// <summary>The state of a component with the given inputs and outputs, marshalling guids, with the legacy marshalling entries off, at the archive version (none: no version entry).</summary>
    static GH_IReader Archive(int? version, IGH_Param[] inputs, IGH_Param[] outputs)
    {
      var component = (CSharpComponent)CSharpComponent.Create("C#", Nodes.CSharp("a = (int)x + (int)y;"));
      // Guid marshalling is on when writing, so the version 3 case can show it survives while
      // versions 1 and 2 read back with it off.
      component.MarshGuids = true;
      foreach (var param in component.Params.Input.ToArray())
        component.Params.UnregisterInputParameter(param);
      foreach (var param in component.Params.Output.ToArray())
        component.Params.UnregisterOutputParameter(param);
      foreach (var param in inputs)
        component.Params.RegisterInputParam(param);
      foreach (var param in outputs)
        component.Params.RegisterOutputParam(param);
      var archive = new GH_Archive();
      var chunk = archive.CreateTopLevelNode("Component");
      component.Write(chunk);
      // With no version entry the component reads back both marshalling flags as false; at version
      // 1 and above they read back true.
      chunk.SetBoolean("MarshalPython3Inputs", false);
      chunk.SetBoolean("MarshalPython3Outputs", false);
      // When version is null, 0 is only written so the entry exists; the line below then deletes
      // it from the XML.
      chunk.SetInt32("ScriptComponentVersion", version ?? 0);
      var xml = archive.Serialize_Xml();
      if (version == null)
        xml = Regex.Replace(xml, "<item name=\"ScriptComponentVersion\"[^\n]*\n", "");
      var read = new GH_Archive();
      read.Deserialize_Xml(xml);
      return read.GetRootNode;
    }

    /// <summary>
    /// The new() constraint lets the nickname be set through an object initializer.
    /// </summary>
    static T Named<T>(string nickname) where T : IGH_Param, new() => new T { NickName = nickname };

    [Fact]
    public void ALegacyStatesInputsBecomeScriptVariablesInTheSameOrderAndSolve()
    {
      var x = Named<Param_ScriptVariable>("x");
      var y = Named<Param_ScriptVariable>("y");
      // The outputs follow the component's usual order, "out" first and then a, so a is output 1.
      var archive = Archive(null, new IGH_Param[] { x, y }, new IGH_Param[] { Named<Param_String>("out"), Named<Param_GenericObject>("a") });

      var component = Nodes.Place(new CSharpComponent());
      component.Read(archive);
      Nodes.Set(component.Params.Input[0], 3);
      Nodes.Set(component.Params.Input[1], 4);
      Nodes.Solve(component);

      Assert.All(component.Params.Input, p => Assert.IsType<ScriptVariableParam>(p));
      // The converted inputs keep the instance guids and the order of the legacy ones.
      Assert.Equal(new[] { x.InstanceGuid, y.InstanceGuid }, component.Params.Input.Select(p => p.InstanceGuid));
      Assert.Equal(new[] { "x", "y" }, component.Params.Input.Select(p => p.NickName));
      Assert.IsType<ScriptVariableParam>(component.Params.Output[1]);
      // 3 + 4 = 7 on a.
      Assert.Equal(new[] { "7" }, Nodes.Items(component.Params.Output[1], 0));
    }

    [Theory]
    [InlineData(null, typeof(ScriptVariableParam), false)]
    [InlineData(1, typeof(Param_ScriptVariable), true)]
    public void LegacyParametersAndMarshallingEntriesAreUpgradedBelowVersionOneOnly(int? version, System.Type inputType, bool marshalling)
    {
      var archive = Archive(version, new IGH_Param[] { Named<Param_ScriptVariable>("x") }, new IGH_Param[] { Named<Param_String>("out"), Named<Param_GenericObject>("a") });

      var component = Nodes.Place(new CSharpComponent());
      component.Read(archive);

      // Single also checks that exactly one input was read.
      Assert.IsType(inputType, Assert.Single(component.Params.Input));
      Assert.Equal(marshalling, component.MarshInputs);
      Assert.Equal(marshalling, component.MarshOutputs);
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(2, false)]
    [InlineData(3, true)]
    public void CSharpGuidMarshallingIsTurnedOffBelowVersionThreeOnly(int version, bool marshGuids)
    {
      // The inputs are already ScriptVariableParam, so across these cases only the version
      // changes.
      var archive = Archive(version, new IGH_Param[] { new ScriptVariableParam("x"), new ScriptVariableParam("y") }, new IGH_Param[] { Named<Param_String>("out"), new ScriptVariableParam("a") });

      var component = Nodes.Place(new CSharpComponent());
      component.Read(archive);

      Assert.Equal(marshGuids, component.MarshGuids);
      // Input marshalling stays on at versions 1, 2 and 3 alike.
      Assert.True(component.MarshInputs);
    }
  }
}
