using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.GH1.IO;

/// <summary> Node-editor archive helpers of the script model: values kept in their own chunks. </summary>
public static class GH_ArchiveExtensions
{
  /// <summary> Writes the spec as a chunk of its taxon and version. </summary>
  public static bool SetLanguageSpec(this GH_IWriter writer, string itemName, LanguageSpec languageSpec)
  {
    var chunk = writer.CreateChunk(itemName);
    chunk.SetString("Taxon", languageSpec.Taxon.ToString());
    chunk.SetString("Version", languageSpec.Version.ToString());
    return true;
  }

  /// <summary> Reads a spec written by <see cref="SetLanguageSpec"/>; false (the spec left as it is) without the chunk or its taxon. </summary>
  public static bool TryGetLanguageSpec(this GH_IReader reader, string itemName, ref LanguageSpec languageSpec)
  {
    string taxon = null;
    if (reader.FindChunk(itemName) is not { } chunk || !chunk.TryGetString("Taxon", ref taxon))
      return false;

    string version = null;
    languageSpec = chunk.TryGetString("Version", ref version) && !string.IsNullOrEmpty(version)
      ? new LanguageSpec(taxon, version)
      : new LanguageSpec(taxon);
    return true;
  }
  /// <summary> Writes the script in a chunk of its own. </summary>
  public static bool SetScript(this GH_IWriter writer, string itemName, ScriptTemplate code) => code.WriteCode(writer.CreateChunk(itemName));

  /// <summary> False without the chunk or when it holds no script; the script is read in place. </summary>
  public static bool TryGetScript<T>(this GH_IReader reader, string itemName, ref T code) where T : ScriptTemplate
    => reader.FindChunk(itemName) is { } chunk && code.ReadCode(chunk);

  /// <summary> Writes the count as itemName + "Count" and each script in an indexed chunk. </summary>
  public static bool SetScriptArray<T>(this GH_IWriter writer, string itemName, IEnumerable<T> codeArray) where T : ScriptTemplate
  {
    var codes = codeArray.ToArray();
    writer.SetInt32(itemName + "Count", codes.Length);
    for (int i = 0; i < codes.Length; i++)
      codes[i].WriteCode(writer.CreateChunk(itemName, i));
    return true;
  }

  /// <summary> Adds each script that reads back; false without the count. </summary>
  public static bool TryGetScriptArray<T>(this GH_IReader reader, string itemName, ref List<T> codeArray) where T : ScriptTemplate, new()
  {
    if (!reader.ItemExists(itemName + "Count"))
      return false;

    var count = reader.GetInt32(itemName + "Count");
    for (int i = 0; i < count; i++)
    {
      var code = new T();
      if (reader.FindChunk(itemName, i) is { } chunk && code.ReadCode(chunk))
        codeArray.Add(code);
    }
    return true;
  }

  public static bool SetLibrary(this GH_IWriter writer, string itemName, ScriptLibrary library) => library.WriteLibrary(writer.CreateChunk(itemName));

  public static bool TryGetLibrary<T>(this GH_IReader reader, string itemName, ref T library) where T : ScriptLibrary
    => reader.FindChunk(itemName) is { } chunk && library.ReadLibrary(chunk);
}
