// Stands in for the node editor's document archive: a document writes its objects (each by its component id, its type name and its own chunk) and reads them back.
using System;
using System.IO;
using System.Linq;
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
        chunk.SetString("GUID", m_objects[i].ComponentGuid.ToString());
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
      // With every object read, the wires kept as source ids are connected.
      foreach (var obj in m_objects.ToList())
      {
        if (obj is IGH_ProxySources param)
          param.ResolveProxySources(this);
        else if (obj is IGH_Component component)
          foreach (var p in component.Params.OfType<IGH_ProxySources>())
            p.ResolveProxySources(this);
      }
      return true;
    }
  }

  /// <summary>Saves a document to its file.</summary>
  public class GH_DocumentIO
  {
    public GH_DocumentIO(GH_Document document)
    {
      Document = document;
    }

    public GH_Document Document { get; }

    /// <summary>Writes the document to its file and marks it unmodified; false when it has no file.</summary>
    public bool Save()
    {
      if (!Document.IsFilePathDefined)
        return false;
      var archive = new GH_Archive();
      if (!archive.AppendObject(Document, "Definition") || !archive.WriteToFile(Document.FilePath, true, false))
        return false;
      Document.IsModified = false;
      return true;
    }

    /// <summary>Asks the user for a file to save to; no one is asked here, so nothing is saved.</summary>
    public bool SaveAs() => false;
  }
}
