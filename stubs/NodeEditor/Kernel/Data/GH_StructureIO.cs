// Stands in for the node editor's data tree archiving and enumeration: a tree writes its paths and each goo (by its type and its text or its own chunk) and reads them back; it enumerates its items branch by branch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
  public partial class GH_Structure<T> : GH_ISerializable, IEnumerable<T>
  {
    public IEnumerator<T> GetEnumerator() => m_data.Values.SelectMany(b => b).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool Write(GH_IWriter writer)
    {
      writer.SetInt32("PathCount", m_data.Count);
      int p = 0;
      foreach (var pair in m_data)
      {
        var branch = writer.CreateChunk("Path", p++);
        branch.SetString("Path", pair.Key.ToString());
        branch.SetInt32("Count", pair.Value.Count);
        for (int i = 0; i < pair.Value.Count; i++)
        {
          var goo = pair.Value[i];
          if (goo == null)
            continue;
          var item = branch.CreateChunk("Item", i);
          item.SetString("Type", goo.GetType().AssemblyQualifiedName);
          if (goo is GH_ISerializable serializable)
            serializable.Write(item.CreateChunk("Data"));
          else
            item.SetString("Text", Convert.ToString(goo.ScriptVariable(), CultureInfo.InvariantCulture));
        }
      }
      return true;
    }

    public bool Read(GH_IReader reader)
    {
      Clear();
      if (!reader.ItemExists("PathCount"))
        return false;
      for (int p = 0; p < reader.GetInt32("PathCount"); p++)
      {
        var chunk = reader.FindChunk("Path", p);
        var indices = chunk.GetString("Path").Trim('{', '}').Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        var branch = EnsurePath(new GH_Path(indices));
        for (int i = 0; i < chunk.GetInt32("Count"); i++)
          branch.Add(ReadGoo(chunk.FindChunk("Item", i)));
      }
      return true;
    }

    static T ReadGoo(GH_IReader item)
    {
      if (item == null || Type.GetType(item.GetString("Type")) is not Type type || !typeof(T).IsAssignableFrom(type))
        return default;
      var goo = (IGH_Goo)Activator.CreateInstance(type);
      if (goo is GH_ISerializable serializable)
        serializable.Read(item.FindChunk("Data"));
      else
        goo.CastFrom(item.GetString("Text"));
      return (T)goo;
    }
  }
}
