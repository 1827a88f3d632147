using System.Linq;
using EtoHeadless;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using RhinoCodePlatform.Rhino3D;

namespace PluginGH.Tests
{
  /// <summary>Starts the platform with its languages registered, as the scripting plug-in starts it, and puts components on documents, sets their inputs and reads their outputs.</summary>
  static class Nodes
  {
    static Nodes()
    {
      HeadlessPlatform.Initialize();
      Registrar.StartScripting(true);
    }

    /// <summary>A new document, saved at the path when one is given.</summary>
    public static GH_Document Document(string filePath = null) => new GH_Document { FilePath = filePath ?? string.Empty };

    public static T Place<T>(T obj) where T : IGH_DocumentObject
    {
      Document().AddObject(obj, false);
      return obj;
    }

    /// <summary>The body of the C# script instance's RunScript(object x, object y, ref object a).</summary>
    public static string CSharp(string body) =>
      "using System;\nusing Grasshopper.Kernel;\n\npublic class Script_Instance : GH_ScriptInstance\n{\n    private void RunScript(object x, object y, ref object a)\n    {\n        " + body + "\n    }\n}\n";

    public static void Set(IGH_Param param, params object[] values) => ((GH_Param<Grasshopper.Kernel.Types.IGH_Goo>)param).SetPersistentData(values);

    public static void Solve(IGH_DocumentObject obj) => obj.OnPingDocument().NewSolution(false);

    public static string[] Items(IGH_Param param, params int[] path) =>
      param.VolatileData.get_Branch(new GH_Path(path))?.Cast<object>().Select(o => o?.ToString()).ToArray() ?? new string[0];

    public static string[] Errors(IGH_ActiveObject obj) => obj.RuntimeMessages(GH_RuntimeMessageLevel.Error).ToArray();

    /// <summary>The object's state written to an archive and read back through XML, as a saved document holds it.</summary>
    public static GH_IReader Saved(GH_ISerializable obj)
    {
      var archive = new GH_Archive();
      obj.Write(archive.CreateTopLevelNode("Object"));
      var read = new GH_Archive();
      read.Deserialize_Xml(archive.Serialize_Xml());
      return read.GetRootNode;
    }
  }
}
