// Stands in for the node editor's GH_IO.Serialization.GH_Chunk: one archive node holding typed items and child chunks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
  /// <summary>
  /// Keeps items in one dictionary and child chunks in a list, and turns both to and from XML
  /// elements. Key joins the name and index with a NUL character, and index -1 means no index, so
  /// "A" and "A" at index 0 are separate items. Each item is written as text with its runtime type
  /// name, and Load parses Int32, Boolean, Point ("x;y"), Rectangle ("x;y;w;h") and Guid back,
  /// keeps "Null" as null and reads any other type as a string. A missing item makes Get throw
  /// InvalidOperationException, and a stored value of another type fails its cast.
  /// </summary>
  public class GH_Chunk : GH_IWriter, GH_IReader
  {
    readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
    readonly List<GH_Chunk> m_chunks = new List<GH_Chunk>();

    public GH_Chunk(GH_Archive archive, string name, int index)
    {
      Archive = archive;
      Name = name;
      Index = index;
    }

    public GH_Archive Archive { get; }
    public string Name { get; }
    public int Index { get; }

    static string Key(string name, int index) => index < 0 ? name : name + "\u0000" + index;

    void Set(string name, int index, object value) => m_items[Key(name, index)] = value;

    T Get<T>(string name, int index)
    {
      if (!m_items.TryGetValue(Key(name, index), out var value))
        throw new InvalidOperationException($"Item {name} does not exist in chunk {Name}");
      return (T)value;
    }

    public void SetString(string itemName, string itemValue) => Set(itemName, -1, itemValue);
    public void SetString(string itemName, int itemIndex, string itemValue) => Set(itemName, itemIndex, itemValue);
    public void SetInt32(string itemName, int itemValue) => Set(itemName, -1, itemValue);
    public void SetBoolean(string itemName, bool itemValue) => Set(itemName, -1, itemValue);
    public void SetDrawingPoint(string itemName, Point itemValue) => Set(itemName, -1, itemValue);
    public void SetDrawingRectangle(string itemName, Rectangle itemValue) => Set(itemName, -1, itemValue);
    public void SetGuid(string itemName, Guid itemValue) => Set(itemName, -1, itemValue);
    public void SetGuid(string itemName, int itemIndex, Guid itemValue) => Set(itemName, itemIndex, itemValue);

    public GH_IWriter CreateChunk(string chunkName) => CreateChunk(chunkName, -1);

    public GH_IWriter CreateChunk(string chunkName, int chunkIndex)
    {
      var chunk = new GH_Chunk(Archive, chunkName, chunkIndex);
      m_chunks.Add(chunk);
      return chunk;
    }

    public bool ItemExists(string itemName) => m_items.ContainsKey(Key(itemName, -1));
    public bool ItemExists(string itemName, int itemIndex) => m_items.ContainsKey(Key(itemName, itemIndex));
    public string GetString(string itemName) => Get<string>(itemName, -1);
    public string GetString(string itemName, int itemIndex) => Get<string>(itemName, itemIndex);
    public int GetInt32(string itemName) => Get<int>(itemName, -1);
    public bool GetBoolean(string itemName) => Get<bool>(itemName, -1);
    public Point GetDrawingPoint(string itemName) => Get<Point>(itemName, -1);
    public Rectangle GetDrawingRectangle(string itemName) => Get<Rectangle>(itemName, -1);
    public Guid GetGuid(string itemName) => Get<Guid>(itemName, -1);
    public Guid GetGuid(string itemName, int itemIndex) => Get<Guid>(itemName, itemIndex);

    public bool TryGetInt32(string itemName, ref int value)
    {
      if (!ItemExists(itemName))
        return false;
      value = GetInt32(itemName);
      return true;
    }

    public bool TryGetString(string itemName, ref string value)
    {
      if (!ItemExists(itemName))
        return false;
      value = GetString(itemName);
      return true;
    }

    public bool TryGetBoolean(string itemName, ref bool value)
    {
      if (!ItemExists(itemName))
        return false;
      value = GetBoolean(itemName);
      return true;
    }

    public bool ChunkExists(string chunkName) => m_chunks.Any(c => c.Name == chunkName);
    public int ChunkCount => m_chunks.Count;
    public GH_IReader FindChunk(string chunkName) => m_chunks.FirstOrDefault(c => c.Name == chunkName);
    public GH_IReader FindChunk(string chunkName, int chunkIndex) => m_chunks.FirstOrDefault(c => c.Name == chunkName && c.Index == chunkIndex);

    internal XElement ToXml()
    {
      var element = new XElement("chunk", new XAttribute("name", Name), new XAttribute("index", Index));
      foreach (var item in m_items)
      {
        var parts = item.Key.Split('\u0000');
        var value = item.Value is Point p ? p.X + ";" + p.Y
          : item.Value is Rectangle r ? r.X + ";" + r.Y + ";" + r.Width + ";" + r.Height
          : Convert.ToString(item.Value, System.Globalization.CultureInfo.InvariantCulture);
        element.Add(new XElement("item", new XAttribute("name", parts[0]), new XAttribute("index", parts.Length > 1 ? parts[1] : "-1"),
          new XAttribute("type", item.Value?.GetType().Name ?? "Null"), value));
      }
      foreach (var chunk in m_chunks)
        element.Add(chunk.ToXml());
      return element;
    }

    internal static GH_Chunk FromXml(GH_Archive archive, XElement element)
    {
      var chunk = new GH_Chunk(archive, (string)element.Attribute("name"), (int)element.Attribute("index"));
      chunk.Load(element);
      return chunk;
    }

    /// <summary>Replaces the items and child chunks by those of the XML node.</summary>
    protected void Load(XElement element)
    {
      m_items.Clear();
      m_chunks.Clear();
      foreach (var item in element.Elements("item"))
      {
        var text = item.Value;
        object value;
        switch ((string)item.Attribute("type"))
        {
          case nameof(Int32): value = int.Parse(text, System.Globalization.CultureInfo.InvariantCulture); break;
          case nameof(Boolean): value = bool.Parse(text); break;
          case nameof(Point):
            var xy = text.Split(';');
            value = new Point(int.Parse(xy[0]), int.Parse(xy[1]));
            break;
          case nameof(Rectangle):
            var r = text.Split(';').Select(int.Parse).ToArray();
            value = new Rectangle(r[0], r[1], r[2], r[3]);
            break;
          case nameof(Guid): value = new Guid(text); break;
          case "Null": value = null; break;
          default: value = text; break;
        }
        Set((string)item.Attribute("name"), (int)item.Attribute("index"), value);
      }
      foreach (var child in element.Elements("chunk"))
        m_chunks.Add(FromXml(Archive, child));
    }
  }
}
