/*
 * Script parameter that also carries a Grasshopper data tree of persistent goo values. Read and
 * Write extend the base serialization by embedding that tree as a base64 string of a binary
 * GH_Archive holding one "PersistentData" chunk. The key names in Read and Write must match for a
 * round trip.
 */
using Rhino.Runtime.Code;
using System;

using Rhino.Runtime.Code.Serialization;
using RhinoCodePlatform.Rhino3D.GH;
using RhinoCodePlatform.Rhino3D.GH.Graphs;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Rhino.Runtime.Code.Storage;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Special;
using System.Linq;
using Grasshopper.Kernel.Parameters;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
  public class GH_ScriptParam : RhinoCodePlatform.Rhino3D.GH.ScriptParam
  {
    /// <summary>
    /// Starts as an empty tree, so it is non-null unless a subclass assigns null.
    /// </summary>
    public GH_Structure<IGH_Goo> PersistentData { get; protected set; } = new GH_Structure<IGH_Goo>();

    [Rhino.Runtime.Code.Serialization.DataConstructor]
    protected GH_ScriptParam() : base() { }

    protected GH_ScriptParam(string name, Type type, string prettyName, string description, ScriptParamAccess access, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool strict = true, bool isPreviewCapable = true) : base(name, type, prettyName, description, access, kind, isHidden, strict, isPreviewCapable)
    {
    }

    public GH_ScriptParam(string name, Rhino.Runtime.Code.ParamType paramType, string prettyName, string description, ScriptParamAccess access, GH_Structure<IGH_Goo> persistentData, ScriptParamKind kind = ScriptParamKind.Default, bool isHidden = false, bool strict = true, bool isPreviewCapable = true) : base (name, paramType, prettyName, description, access, kind, isHidden, strict, isPreviewCapable)
    {
      // A null argument keeps the empty default tree.
      PersistentData = (persistentData ?? PersistentData);
    }

    public override void Read(IReader reader)
    {
      base.Read(reader);
      // The entry is optional because Write omits it for empty data; if the chunk cannot be
      // extracted, the current tree is kept.
      if (reader.TryReadString("embeddedData", out var gooData))
      {
        byte[] someData = StorageData.BytesFromBase64(gooData);
        var archive = new GH_Archive();
        archive.Deserialize_Binary(someData);

        var canvas = new GH_Structure<IGH_Goo>();
        if (archive.ExtractObject(canvas, "PersistentData"))
          PersistentData = canvas;
      }
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);

      // A null tree, or one that enumerates no items, writes nothing, so Read keeps its default in
      // that case.
      if (PersistentData is GH_Structure<IGH_Goo> gooData && gooData.Any())
      {
        var archive = new GH_Archive();
        archive.AppendObject(gooData, "PersistentData");

        writer.WriteString("embeddedData", StorageData.ToBase64(archive.Serialize_Binary()));
      }
    }
  }
}
