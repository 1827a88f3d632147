// Stands in for the host SDK's Rhino.FileIO.File3dm: a model file held in memory, written and read back in a plain line format of its own
// ("3dm <version>", then one line per table entry with its fields escaped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public class File3dm : IDisposable
  {
    public File3dmTable<Layer> AllLayers { get; } = new File3dmTable<Layer>();
    public File3dmTable<DimensionStyle> AllDimStyles { get; } = new File3dmTable<DimensionStyle>();
    public File3dmTable<Linetype> AllLinetypes { get; } = new File3dmTable<Linetype>();
    public File3dmTable<HatchPattern> AllHatchPatterns { get; } = new File3dmTable<HatchPattern>();
    public File3dmTable<Material> AllMaterials { get; } = new File3dmTable<Material>();
    public File3dmTable<ViewInfo> Views { get; } = new File3dmTable<ViewInfo>();
    public File3dmTable<ViewInfo> NamedViews { get; } = new File3dmTable<ViewInfo>();
    public File3dmTable<File3dmObject> Objects { get; } = new File3dmTable<File3dmObject>();
    public File3dmTable<File3dmPlugInData> PlugInData { get; } = new File3dmTable<File3dmPlugInData>();
    public File3dmNotes Notes { get; } = new File3dmNotes();

    /// <summary>Reads a file written by <see cref="Write"/>; null when the file is not one.</summary>
    public static File3dm Read(string path)
    {
      // Parses only the text lines that Write below produces, not the binary model format the host
      // SDK reads.
      string[] lines = File.ReadAllLines(path);
      if (lines.Length == 0 || !lines[0].StartsWith("3dm ", StringComparison.Ordinal))
        return null;
      var file = new File3dm();
      foreach (string line in lines.Skip(1))
      {
        string[] f = line.Split(' ').Select(Uri.UnescapeDataString).ToArray();
        switch (f[0])
        {
          case "Layer": file.AllLayers.Add(new Layer { Name = f[1] }); break;
          case "DimStyle": file.AllDimStyles.Add(new DimensionStyle { Name = f[1] }); break;
          case "Linetype": file.AllLinetypes.Add(new Linetype { Name = f[1] }); break;
          case "HatchPattern": file.AllHatchPatterns.Add(new HatchPattern { Name = f[1] }); break;
          case "Material": file.AllMaterials.Add(new Material { Name = f[1] }); break;
          case "View": file.Views.Add(new ViewInfo { Name = f[1] }); break;
          case "NamedView": file.NamedViews.Add(new ViewInfo { Name = f[1] }); break;
          case "Object":
            // Only text geometry comes back; any other object is read with null geometry, where
            // the host SDK keeps its geometry.
            file.Objects.Add(new File3dmObject(new Guid(f[1]), f[2], f.Length > 3 ? new TextEntity { PlainText = f[3] } : null));
            break;
          case "PlugInData": file.PlugInData.Add(new File3dmPlugInData(new Guid(f[1]))); break;
          case "Notes": file.Notes.Notes = f[1]; break;
        }
      }
      return file;
    }

    public bool Write(string path, File3dmWriteOptions options)
    {
      // Version goes only into the header line and SaveUserData is ignored; the host SDK writes
      // its binary format using these options.
      var lines = new List<string> { "3dm " + options.Version };
      lines.AddRange(AllLayers.Select(c => Line("Layer", c.Name)));
      lines.AddRange(AllDimStyles.Select(c => Line("DimStyle", c.Name)));
      lines.AddRange(AllLinetypes.Select(c => Line("Linetype", c.Name)));
      lines.AddRange(AllHatchPatterns.Select(c => Line("HatchPattern", c.Name)));
      lines.AddRange(AllMaterials.Select(c => Line("Material", c.Name)));
      lines.AddRange(Views.Select(c => Line("View", c.Name)));
      lines.AddRange(NamedViews.Select(c => Line("NamedView", c.Name)));
      foreach (File3dmObject o in Objects)
      {
        var text = o.Geometry as TextEntity;
        lines.Add(text == null ? Line("Object", o.Id.ToString(), o.Name) : Line("Object", o.Id.ToString(), o.Name, text.PlainText));
      }
      lines.AddRange(PlugInData.Select(d => Line("PlugInData", d.PlugInId.ToString())));
      if (Notes.Notes != null)
        lines.Add(Line("Notes", Notes.Notes));
      File.WriteAllLines(path, lines);
      return true;
    }

    static string Line(params string[] fields)
    {
      return string.Join(" ", fields.Select(f => Uri.EscapeDataString(f ?? string.Empty)));
    }

    /// <summary>
    /// Nothing is freed here; the host SDK's Dispose releases native memory.
    /// </summary>
    public void Dispose()
    {
    }
  }

  public class File3dmTable<T> : IEnumerable<T>
  {
    readonly List<T> m_items = new List<T>();

    public int Count { get { return m_items.Count; } }

    public void Add(T item)
    {
      m_items.Add(item);
    }

    public void Clear()
    {
      m_items.Clear();
    }

    public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class File3dmObject
  {
    public File3dmObject(Guid id, string name, GeometryBase geometry)
    {
      Id = id;
      Name = name;
      Geometry = geometry;
    }

    public Guid Id { get; }
    public string Name { get; set; }
    public GeometryBase Geometry { get; }
  }

  public class File3dmPlugInData
  {
    public File3dmPlugInData(Guid plugInId)
    {
      PlugInId = plugInId;
    }

    public Guid PlugInId { get; }
  }

  public class File3dmNotes
  {
    public string Notes { get; set; }
  }
}
