// Stands in for the node editor's GH_IO.Serialization.GH_Archive: a tree of chunks written to and read from XML.
using System.Xml.Linq;

namespace GH_IO.Serialization
{
  public partial class GH_Archive
  {
    GH_Chunk m_root;

    /// <summary>The file the archive was read from; empty when it came from memory.</summary>
    public string Path { get; set; } = string.Empty;

    public bool IsPath => !string.IsNullOrEmpty(Path);

    public GH_IWriter CreateTopLevelNode(string name) => m_root = new GH_Chunk(this, name, -1);

    public GH_IReader GetRootNode => m_root;

    public string Serialize_Xml() => new XDocument(new XElement("Archive", m_root?.ToXml())).ToString();

    public bool Deserialize_Xml(string xml)
    {
      var chunk = XDocument.Parse(xml).Root.Element("chunk");
      if (chunk == null)
        return false;
      m_root = GH_Chunk.FromXml(this, chunk);
      return true;
    }
  }
}
