// Stands in for the node editor's GH_IO.Serialization.GH_LooseChunk: a chunk of its own, outside any archive, written to and read from XML.
using System.Xml.Linq;

namespace GH_IO.Serialization
{
  public class GH_LooseChunk : GH_Chunk
  {
    public GH_LooseChunk(string name) : base(new GH_Archive(), name, -1) { }

    public string Serialize_Xml() => new XDocument(ToXml()).ToString();

    /// <summary>Replaces the chunk's content by the chunk in the XML; false when the text holds none.</summary>
    public bool Deserialize_Xml(string xml)
    {
      XDocument document;
      try
      {
        document = XDocument.Parse(xml ?? string.Empty);
      }
      catch (System.Xml.XmlException)
      {
        return false;
      }
      if (document.Root?.Name != "chunk")
        return false;
      Load(document.Root);
      return true;
    }
  }
}
