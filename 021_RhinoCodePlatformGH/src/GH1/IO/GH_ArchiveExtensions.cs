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
}
