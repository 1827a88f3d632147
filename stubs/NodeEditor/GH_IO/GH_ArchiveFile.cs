// Stands in for the node editor's GH_IO.Serialization.GH_Archive file and object access: archives read from and write to files, objects write to and read from top-level chunks.
using System.IO;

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
