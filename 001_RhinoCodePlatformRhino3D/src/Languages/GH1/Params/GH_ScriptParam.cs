/*
 * Describes a Grasshopper 1 script parameter that carries its own persistent data tree next to the
 * base script-parameter fields. Static lookups resolve a type name to a parameter type, first
 * through registered types and then through the target types of Grasshopper converters. Read and
 * Write extend the base serialization: the persistent tree is stored as a GH archive, serialized
 * to binary and Base64-encoded under the "embeddedData" key.
 */
using GH_IO.Serialization;

using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

using Eto.Forms;

using System;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Params;

public class GH_ScriptParam : ScriptParam
{
  private static readonly string s_objTypeFullName = typeof(object).FullName;
  private static readonly string s_objTypeName = typeof(object).Name;

  public static bool TryGetParamType
  (
    string name,
    out ParamType paramType
  )
  {
    // Registered types win; converter target types are only consulted when the name is not a known
    // type.
    if (ParamType.TryGetType(name, out paramType))
      return true;

    if (TryGetParamTypeFromConverter(name, out paramType))
      return true;

    return false;   
  }
  public static bool TryGetParamType
  (
    IEnumerable<string> namespaces,
    string name,
    out ParamType paramType
  )
  {
    if (ParamType.TryGetType(namespaces, name, out paramType))
      return true;

    foreach (string ns in namespaces)
      if (TryGetParamType(name, out paramType))
        return true;

    return false;
  }

  public static bool TryGetParamTypeFromConverter
  (
    string typeName,
    out ParamType converterType
  )
  {
    converterType = null;

    // The names of System.Object, short or full, never resolve through a converter and return
    // false with a null result.
    if (s_objTypeName == typeName || s_objTypeFullName == typeName)
      return false;

    foreach (var converter in Grasshopper1.GetConverters())
    {
      var targetType = converter.TargetType.Type;
      string parameterFullName = ParamType.GetTypeRepr(targetType, true);
      string parameterName = ParamType.GetTypeRepr(targetType, false);

      // A converter matches on its target type's short or full representation or on its Id name;
      // the first match in enumeration order wins.
      if (parameterName != typeName && parameterFullName != typeName && converter.Id.Name != typeName)
        continue;

      converterType = new ParamType(converter.TargetType.Type);
      return true;
    }

    return false;
  }

  public GH_Structure<IGH_Goo> PersistentData { get; protected set; } = new GH_Structure<IGH_Goo>();

#pragma warning disable CS8618
  [DataConstructor]
  protected GH_ScriptParam() { }
#pragma warning restore CS8618

  public GH_ScriptParam
  (
    string name,
    ParamType paramType,
    string prettyName,
    string description,
    ScriptParamAccess access,
    GH_Structure<IGH_Goo> persistentData,
    ScriptParamKind kind = ScriptParamKind.Default,
    bool isHidden = false,
    bool isStrict = true,
    bool isPreviewCapable = true,
    bool isOptional = false
  )
    : base(name, paramType, prettyName, description, access, kind, isHidden, isStrict, isPreviewCapable, isOptional)
  {
    // A null argument keeps the empty structure from the property initializer, so PersistentData
    // is not null after this constructor.
    PersistentData = persistentData ?? PersistentData;
  }

  public override void Read(IReader reader)
  {
    base.Read(reader);

    // Without the key, PersistentData keeps whatever value it had before reading.
    if (reader.TryReadString("embeddedData", out string? base64))
    {
      byte[] serialisedData = StorageData.BytesFromBase64(base64);
      var archive = new GH_IO.Serialization.GH_Archive();
      archive.Deserialize_Binary(serialisedData);

      // The type pattern on a fresh structure always matches and only declares tree;
      // PersistentData is replaced only if extraction succeeds.
      if
      (
        new GH_Structure<IGH_Goo>() is GH_Structure<IGH_Goo> tree
        &&
        archive.ExtractObject(tree, "PersistentData")
      )
        PersistentData = tree;
    }
  }
  public override void Write(IWriter writer)
  {
    base.Write(writer);

    // An empty tree writes no embeddedData key, so reading it back leaves the initial empty
    // structure.
    if (PersistentData is GH_Structure<IGH_Goo> tree && tree.Any() && new GH_Archive() is GH_Archive archive)
    {
      archive.AppendObject(tree, "PersistentData");
      writer.WriteString("embeddedData", StorageData.ToBase64(archive.Serialize_Binary()));
    }
  }
}
