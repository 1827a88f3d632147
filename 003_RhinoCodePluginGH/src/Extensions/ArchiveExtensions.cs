/*
 * Extension methods that read and write string lists, language specs, scripts, script lists and
 * script libraries in Grasshopper GH_IO archives. A list is stored as an integer "<itemName>Count"
 * followed by entries stored under the same item name with indices 0 to Count-1. Scripts and
 * libraries each go into their own chunk and are written by the static WriteCode/ReadCode and
 * WriteLibrary/ReadLibrary methods on Script and ScriptLibrary. These methods also call back into
 * this class for language specs and script arrays. The read methods return false only when the
 * count or chunk is missing from the archive.
 */
using System.Collections.Generic;
using System.Linq;

using GH_IO.Serialization;

using Rhino.Runtime.Code.Languages;

namespace RhinoCodePluginGH.Extensions
{
  /// <summary>
  /// Some good old extensions to help with IO
  /// </summary>
  public static class ArchiveExtensions
  {
    /// <summary>
    /// Write string array to archive.
    /// </summary>
    public static bool SetStringArray(this GH_IWriter writer, string itemName, IEnumerable<string> strArray)
    {
      // The count is written first so that TryGetStringArray knows how many indexed entries to
      // look for. For example, three strings under "Paths" become "PathsCount" = 3 and then
      // "Paths" at indices 0, 1 and 2.
      int count = strArray.Count();
      writer.SetInt32(itemName + "Count", count);
      for (int i = 0; i < count; i++)
      {
        writer.SetString(itemName, i, strArray.ElementAt(i));
      }
      return true;
    }

    /// <summary>
    /// Read string array to archive.
    /// </summary>
    public static bool TryGetStringArray(this GH_IReader reader, string itemName, ref List<string> strArray)
    {
      // Strings are appended to the list the caller passes in, so anything already in it stays in
      // front of them.
      int count = 0;
      if (reader.TryGetInt32(itemName + "Count", ref count))
      {
        for (int i = 0; i < count; i++)
        {
          string s = string.Empty;
          // An index with no entry is skipped rather than aborting the read, so the method still
          // returns true and the list may end up shorter than the stored count.
          if (reader.TryGetString(itemName, i, ref s))
          {
            strArray.Add(s);
          }
        }
        return true;
      }
      return false;
    }

    #region Language Spec

    public static bool SetLanguageSpec(this GH_IWriter writer, string itemName, LanguageSpec languageSpec)
    {
      // The spec goes into its own chunk as two strings, the taxon id and the version text.
      // TryGetLanguageSpec rebuilds it from these.
      var chunk = writer.CreateChunk(itemName);
      chunk.SetString("Taxon", languageSpec.Taxon.Id);
      chunk.SetString("Version", languageSpec.Version.ToString());

      return true;
    }

    public static bool TryGetLanguageSpec(this GH_IReader reader, string itemName, ref LanguageSpec languageSpec)
    {
      var chunk = reader.FindChunk(itemName);
      if (chunk is not null)
      {
        string taxon = null;
        if (chunk.TryGetString("Taxon", ref taxon))
        {
          string version = null;
          // A chunk that has a taxon but no version still counts as success and yields a spec
          // built from the taxon alone.
          if (chunk.TryGetString("Version", ref version))
          {
            languageSpec = new LanguageSpec(taxon, version);
          }
          else
          {
            languageSpec = new LanguageSpec(taxon);
          }
          return true;
        }
      }
      // Returns false when the chunk or its taxon is missing, and languageSpec is then left as the
      // caller set it.
      return false;
    }
    #endregion

    #region Script IO

    public static bool SetScript(this GH_IWriter writer, string itemName, Script code)
    {
      return Script.WriteCode(writer.CreateChunk(itemName), code);
    }

    public static bool TryGetScript(this GH_IReader reader, string itemName, ref Script code)
    {
      var chunk = reader.FindChunk(itemName);
      // When there is no chunk, code keeps the value the caller passed in.
      return chunk is not null ? Script.ReadCode(chunk, ref code) : false;
    }

    /// <summary>
    /// Each indexed script gets its own chunk under the shared item name and index. SetScriptArray
    /// and TryGetScriptArray use this layout.
    /// </summary>
    public static bool SetScriptAt(this GH_IWriter writer, string itemName, int item_index, Script code)
    {
      return Script.WriteCode(writer.CreateChunk(itemName, item_index), code);
    }

    public static bool TryGetScriptAt(this GH_IReader reader, string itemName, int item_index, ref Script code)
    {
      var chunk = reader.FindChunk(itemName, item_index);
      return chunk is not null ? Script.ReadCode(chunk, ref code) : false;
    }
    #endregion

    public static bool SetScriptArray(this GH_IWriter writer, string itemName, IEnumerable<Script> codeArray)
    {
      int count = codeArray.Count();
      writer.SetInt32(itemName + "Count", count);
      for (int i = 0; i < count; i++)
      {
        writer.SetScriptAt(itemName, i, codeArray.ElementAt(i));
      }
      return true;
    }

    public static bool TryGetScriptArray(this GH_IReader reader, string itemName, ref List<Script> codeArray)
    {
      int count = 0;
      if (reader.TryGetInt32(itemName + "Count", ref count))
      {
        for (int i = 0; i < count; i++)
        {
          // A fresh Script is made for every index, so each list entry is a separate object that
          // ReadCode fills in.
          var code = new Script();
          if (reader.TryGetScriptAt(itemName, i, ref code))
          {
            codeArray.Add(code);
          }
        }
        return true;
      }
      return false;
    }

    public static bool SetLibrary(this GH_IWriter writer, string itemName, ScriptLibrary library)
    {
      return ScriptLibrary.WriteLibrary(writer.CreateChunk(itemName), library);
    }

    public static bool TryGetLibrary(this GH_IReader reader, string itemName, ref ScriptLibrary library)
    {
      var chunk = reader.FindChunk(itemName);
      return chunk is not null ? ScriptLibrary.ReadLibrary(chunk, ref library) : false;
    }
  }
}
