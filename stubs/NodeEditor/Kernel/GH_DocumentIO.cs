// Stands in for the node editor's document archive: a document writes its objects (each by its type name and its own chunk) and reads them back; archives read from and write to files.
using System;
using System.IO;
using GH_IO;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
  public partial class GH_Document : GH_ISerializable
  {
    public bool Write(GH_IWriter writer)
    {
      var objects = writer.CreateChunk("DefinitionObjects");
      objects.SetInt32("ObjectCount", m_objects.Count);
      for (var i = 0; i < m_objects.Count; i++)
      {
        var chunk = objects.CreateChunk("Object", i);
        chunk.SetString("TypeName", m_objects[i].GetType().AssemblyQualifiedName);
        m_objects[i].Write(chunk.CreateChunk("Container"));
      }
      return true;
    }

    public bool Read(GH_IReader reader)
    {
      var objects = reader.FindChunk("DefinitionObjects");
      if (objects is null)
        return false;
      var count = objects.GetInt32("ObjectCount");
      for (var i = 0; i < count; i++)
      {
        var chunk = objects.FindChunk("Object", i);
        var type = Type.GetType(chunk.GetString("TypeName"), throwOnError: true);
        var obj = (IGH_DocumentObject)Activator.CreateInstance(type);
        obj.Read(chunk.FindChunk("Container"));
        AddObject(obj, false);
      }
      return true;
    }
  }
}

namespace GH_IO.Serialization
{
  public partial class GH_Archive
  {
    public bool ReadFromFile(string path)
    {
      if (!File.Exists(path) || !Deserialize_Xml(File.ReadAllText(path)))
        return false;
      Path = path;
      return true;
    }

    public bool WriteToFile(string path, bool overwrite, bool createBackup)
    {
      if (File.Exists(path) && !overwrite)
        return false;
      File.WriteAllText(path, Serialize_Xml());
      Path = path;
      return true;
    }

    /// <summary>Writes the object into a new top-level chunk of the given name.</summary>
    public bool AppendObject(GH_ISerializable obj, string name) => obj.Write(CreateTopLevelNode(name));

    /// <summary>Reads the object from the top-level chunk of the given name.</summary>
    public bool ExtractObject(GH_ISerializable obj, string name)
    {
      var root = GetRootNode;
      if (root is null || ((GH_Chunk)root).Name != name)
        return false;
      return obj.Read(root);
    }
  }
}
