/*
 * Helpers for the component tests. Place reads a component from a minimal archive that carries a
 * script source and CustomUsing, then adds it to a document. Set writes persistent data to an
 * input, and Output reads the first branch of an output's volatile data as strings.
 */
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

namespace ScriptComponents.Tests
{
  /// <summary>Puts components on a document, gives them inputs and reads their outputs.</summary>
  static class Nodes
  {
    public static T Place<T>(GH_Document document, string script) where T : GH_Component, new()
    {
      var component = new T();
      var archive = new GH_Archive();
      var chunk = archive.CreateTopLevelNode("Object");
      chunk.SetString("ScriptSource", script);
      chunk.SetBoolean("CustomUsing", true);
      // The component reads its state before it is added to the document.
      component.Read(archive.GetRootNode);
      document.AddObject(component, false);
      return component;
    }

    /// <summary>
    /// The input must be a GH_Param of IGH_Goo, otherwise the cast throws InvalidCastException.
    /// </summary>
    public static void Set(GH_Component component, int input, params object[] values) =>
      ((GH_Param<Grasshopper.Kernel.Types.IGH_Goo>)component.Params.Input[input]).SetPersistentData(values);

    /// <summary>
    /// Only the {0} branch is read. A missing branch gives an empty array, and null items become
    /// null strings.
    /// </summary>
    public static string[] Output(GH_Component component, int output) =>
      component.Params.Output[output].VolatileData.get_Branch(new GH_Path(0))?.Cast<object>().Select(o => o?.ToString()).ToArray() ?? new string[0];
  }
}
