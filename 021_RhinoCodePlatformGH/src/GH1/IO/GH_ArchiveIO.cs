using System.Collections.Generic;
using System.IO;
using System.Linq;
using GH_IO.Serialization;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.GH1.IO;

/// <summary>
/// Reads node-editor document archives as script sources. A document archive holds a
/// "Definition" chunk with "DefinitionObjects", whose indexed "Object" chunks name their
/// component by "GUID" and keep the object's own data in a "Container" chunk (a script
/// component keeps its script there under "Script", its inputs and outputs as "param_input" and "param_output").
/// </summary>
public static class GH_ArchiveIO
{
  // The component ids below are compared only with the ids of components that documents carry,
  // which this program's script components write themselves; any fixed ids serve.
  public static readonly Guid GH1ScriptComponentCSharp = new Guid("B6BA1DD1-5E9A-4A6E-86E8-2F07E8B1A7A0");

  /// <summary> The node editor's group object (the legacy RH_IN/RH_OUT parameter groups are groups). </summary>
  public static readonly Guid GH1Group = new Guid("C552A431-AF5B-46A9-A8A4-CF6B5C8E8A3B");

  // The contextual get-parameter components of the node editor and its contextual outputs.
  public static readonly Guid GH1GetParamString = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B01");
  public static readonly Guid GH1GetParamStringPath = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B02");
  public static readonly Guid GH1GetParamInteger = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B03");
  public static readonly Guid GH1GetParamNumber = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B04");
  public static readonly Guid GH1GetParamGeometry = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B05");
  public static readonly Guid GH1GetParamBoolean = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B06");
  public static readonly Guid GH1GetParamPoint = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B07");
  public static readonly Guid GH1GetParamLine = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B08");
  public static readonly Guid GH1GetParamPlane = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B09");
  public static readonly Guid GH1GetParamModelObject = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B0A");
  public static readonly Guid GH1GetParamGenericObject = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B0B");
  public static readonly Guid GH1ContextBake = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B10");
  public static readonly Guid GH1ContextPrint = new Guid("5B4A0D13-1E3E-4E57-9A7F-1A7A8E1C2B11");

  static readonly Guid[] s_getParams =
  {
    GH1GetParamString, GH1GetParamStringPath, GH1GetParamInteger, GH1GetParamNumber, GH1GetParamGeometry, GH1GetParamBoolean,
    GH1GetParamPoint, GH1GetParamLine, GH1GetParamPlane, GH1GetParamModelObject, GH1GetParamGenericObject,
  };

  // Type hints of the older script components (the ones a plug-in for the host's version 7 can still make), and
  // among them the hints of untyped values, which a built component takes as generic objects.
  static readonly Guid s_hintObject = new Guid("35915213-5534-4277-81B8-1BDC9E7383D2");
  static readonly Guid s_hintGoo = new Guid("87F87F55-5B71-41F4-8AEA-21D494016F81");
  static readonly Guid[] s_rhino7Hints =
  {
    s_hintObject, s_hintGoo,
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E10"), // bool
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E11"), // int
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E12"), // double
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E13"), // string
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E14"), // Point3d
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E15"), // Vector3d
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E16"), // Line
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E17"), // Plane
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E18"), // Curve
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E19"), // Mesh
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E1A"), // Brep
    new Guid("E3C35D8C-AB8F-4D1F-8F69-9C4F7D3C0E1B"), // GeometryBase
  };

  /// <summary> True for a converter id that a script component of the host's version 7 also knows. </summary>
  public static bool IsRhino7Hint(Guid converterId) => s_rhino7Hints.Contains(converterId);

  /// <summary> True for the converters of untyped values (object, goo). </summary>
  public static bool InAnyConverter(Guid converterId) => converterId == s_hintObject || converterId == s_hintGoo;

  public static bool IsContextOutput(Guid componentId) => componentId == GH1ContextBake || componentId == GH1ContextPrint;

  /// <summary> A uri whose endpoint names a document archive (binary .gh or XML .ghx). </summary>
  public static bool IsGrasshopperArchive(Uri uri)
  {
    var endpoint = uri.GetEndpointTitle();
    return endpoint.EndsWith(".gh", StringComparison.OrdinalIgnoreCase) || endpoint.EndsWith(".ghx", StringComparison.OrdinalIgnoreCase);
  }

  /// <summary> An archive that is not XML text is binary; null when the uri names no file. </summary>
  public static bool? IsBinaryArchive(Uri uri)
  {
    if (uri is null || !uri.IsFile || !File.Exists(uri.LocalPath))
      return null;
    return IsBinaryArchive(File.ReadAllBytes(uri.LocalPath));
  }

  public static bool IsBinaryArchive(byte[] bytes)
  {
    var text = StorageCharData.GetCharacters(new StorageData(bytes), null).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
    return !text.StartsWith("<");
  }

  public static GH_Archive ReadArchive(StorageState state) => ReadArchive(state, state.Uri);

  public static GH_Archive ReadArchive(StorageState state, Uri uri)
  {
    var archive = new GH_Archive();
    if (!archive.Deserialize_Xml(StorageCharData.GetCharacters(state.Data, null)))
      throw new InvalidDataException($"No document archive in {uri}");
    if (uri is not null && uri.IsFile)
      archive.Path = uri.LocalPath;
    return archive;
  }

  public static bool TryReadArchive(StorageState state, out GH_Archive archive)
  {
    archive = null;
    try
    {
      archive = ReadArchive(state);
      return true;
    }
    catch (Exception ex) when (ex is InvalidDataException or System.Xml.XmlException)
    {
      return false;
    }
  }

  /// <summary> A group whose nickname holds RH_IN or RH_OUT marks legacy group parameters. </summary>
  public static bool HasLegacyGroupParams(GH_Archive archive)
  {
    return GetObjects(archive).Any(o => o.Id == GH1Group && GetNickName(o.Container) is { } name
                                        && (name.Contains("RH_IN") || name.Contains("RH_OUT")));
  }

  public static bool HasContextualComponent(GH_Archive archive)
  {
    return GetObjects(archive).Any(o => s_getParams.Contains(o.Id) || IsContextOutput(o.Id));
  }

  /// <summary> The scripts of the document's script components; none in a contextual document. </summary>
  public static IEnumerable<IScriptArchive> GetScripts(GH_Archive archive)
  {
    if (HasContextualComponent(archive))
      yield break;

    foreach (var (_, container) in GetObjects(archive))
    {
      var script = new ScriptTemplate();
      if (container?.FindChunk("Script") is { } chunk && script.ReadCode(chunk) && script.ReadParams(container))
        yield return script;
    }
  }

  static string GetNickName(GH_IReader container)
  {
    string name = null;
    return container is not null && container.TryGetString("NickName", ref name) ? name : null;
  }

  static IEnumerable<(Guid Id, GH_IReader Container)> GetObjects(GH_Archive archive)
  {
    var objects = archive.GetRootNode?.FindChunk("DefinitionObjects");
    if (objects is null)
      yield break;

    for (int i = 0; objects.FindChunk("Object", i) is { } obj; i++)
    {
      string id = null;
      if (obj.TryGetString("GUID", ref id) && Guid.TryParse(id, out var guid))
        yield return (guid, obj.FindChunk("Container"));
    }
  }
}
