/*
 * Extension methods on the Grasshopper archive writer and reader that save and restore string
 * lists, language specs, scripts and script libraries under named items. Arrays are stored as an
 * integer named "<itemName>Count", followed by one indexed entry per element under the same item
 * name. Each reader reads that count first and then fetches each index. Scripts and libraries each
 * go into their own chunk, and their field layout is left to Grasshopper1Script.WriteCode/ReadCode
 * and Grasshopper1ScriptLibrary.WriteLibrary/ReadLibrary. A value round-trips only when a Set
 * method and its matching TryGet method use the same item name.
 */
using GH_IO;
using GH_IO.Serialization;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;

namespace RhinoCodePlatform.Rhino3D.Languages;

public static class Grasshopper1Extensions_Archive
{
  public static bool SetStringArray(
    this GH_IWriter writer,
    string itemName,
    IEnumerable<string> strArray)
  {
    // The count is written before the items so the reader knows how many indices to fetch. For
    // example, itemName "Tags" with two strings writes "TagsCount" = 2, then "Tags"[0] and
    // "Tags"[1].
    int count = strArray.Count();
    writer.SetInt32(itemName + "Count", count);

    for (int i = 0; i < count; ++i)
      writer.SetString(itemName, i, strArray.ElementAt(i));

    return true;
  }

  /// <summary>
  /// Appends to the caller's list rather than replacing it. An index that cannot be read is skipped
  /// silently, so fewer than count entries may be added. Returns false only when the count item is
  /// absent.
  /// </summary>
  public static bool TryGetStringArray(
    this GH_IReader reader,
    string itemName,
    ref List<string> strArray)
  {
    int count = 0;

    if (!reader.TryGetInt32(itemName + "Count", ref count))
      return false;

    for (int i = 0; i < count; ++i)
    {
      var str = string.Empty;

      if (reader.TryGetString(itemName, i, ref str))
        strArray.Add(str);
    }

    return true;
  }

  public static bool SetLanguageSpec(this GH_IWriter writer,
    string itemName,
    LanguageSpec languageSpec)
  {
    // The spec gets its own chunk, which holds the taxon id and the version, both as strings.
    var chunk = writer.CreateChunk(itemName);

    chunk.SetString("Taxon", languageSpec.Taxon.Id);
    chunk.SetString("Version", languageSpec.Version.ToString());

    return true;
  }

  /// <summary>
  /// Succeeds when the chunk and its "Taxon" string exist, and "Version" is optional. If the chunk
  /// or the taxon is missing, languageSpec is left unchanged and false is returned.
  /// </summary>
  public static bool TryGetLanguageSpec(this GH_IReader reader,
    string itemName,
    ref LanguageSpec languageSpec)
  {
    // contents
    if (reader.FindChunk(itemName) is { } chunk)
    {
      string? taxonId = null;
      if (chunk.TryGetString("Taxon", ref taxonId))
      {
        string? version = null;
        if (chunk.TryGetString("Version", ref version))
        {
          languageSpec = new LanguageSpec(
            taxonId,
            version
          );
        }
        else
        {
          languageSpec = new LanguageSpec(
            taxonId
          );
        }

        return true;
      }
    }

    return false;
  }

  public static bool SetScript(
    this GH_IWriter writer,
    string itemName,
    Grasshopper1Script code)
    => code.WriteCode(writer.CreateChunk(itemName));

  /// <summary>
  /// Returns false when the chunk is absent, and otherwise the result of ReadCode, which fills the
  /// existing script instance.
  /// </summary>
  public static bool TryGetScript(
    this GH_IReader reader,
    string itemName,
    ref Grasshopper1Script code
  ) => (reader.FindChunk(itemName) is { } chunck)
       && code.ReadCode(chunck);

  /// <summary>
  /// Writes to an indexed chunk, so several scripts can share one item name; SetScriptArray relies
  /// on this.
  /// </summary>
  public static bool SetScriptAt(
    this GH_IWriter writer,
    string itemName,
    int item_index,
    Grasshopper1Script code)
    => code.WriteCode(writer.CreateChunk(itemName, item_index));

  public static bool TryGetScriptAt(
    this GH_IReader reader,
    string itemName,
    int item_index,
    ref Grasshopper1Script code
  ) => (reader.FindChunk(itemName, item_index) is { } chunck)
       && code.ReadCode(chunck);

  /// <summary>
  /// Uses the same count-plus-index layout as string arrays, except that each element is written to
  /// its own indexed chunk.
  /// </summary>
  public static bool SetScriptArray(
    this GH_IWriter writer,
    string itemName,
    IEnumerable<Grasshopper1Script> codeArray)
  {
    int count = codeArray.Count();
    writer.SetInt32(itemName + "Count", count);

    for (int i = 0; i < count; ++i)
      SetScriptAt(writer, itemName, i, codeArray.ElementAt(i));

    return true;
  }

  public static bool TryGetScriptArray(
    this GH_IReader reader,
    string itemName,
    ref List<Grasshopper1Script> codeArray)
  {
    int count = 0;

    if (!reader.TryGetInt32(itemName + "Count", ref count))
      return false;

    for (int i = 0; i < count; ++i)
    {
      // A fresh script is created for each index so every list entry is a separate object.
      var code = new Grasshopper1Script();

      // Entries whose chunk is missing or whose ReadCode fails are dropped, and the method still
      // returns true.
      if (TryGetScriptAt(reader, itemName, i, ref code))
        codeArray.Add(code);
    }

    return true;
  }

  public static bool SetLibrary(
  this GH_IWriter writer,
  string itemName,
  Grasshopper1ScriptLibrary library)
  => Grasshopper1ScriptLibrary.WriteLibrary(writer.CreateChunk(itemName), library);

  public static bool TryGetLibrary(
    this GH_IReader reader,
    string itemName,
    ref Grasshopper1ScriptLibrary library
  ) => (reader.FindChunk(itemName) is { } chunck)
       && Grasshopper1ScriptLibrary.ReadLibrary(chunck, ref library);
}
