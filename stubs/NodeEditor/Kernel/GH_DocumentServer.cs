// Stands in for the node editor's Grasshopper.Kernel.GH_DocumentServer: the open documents.
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
  /// <summary>
  /// Documents are only ever added in this stub, so DocumentRemoved is never raised, unlike
  /// Grasshopper's server, which also removes them.
  /// </summary>
  public class GH_DocumentServer
  {
    public delegate void DocumentAddedEventHandler(GH_DocumentServer sender, GH_Document doc);
    public delegate void DocumentRemovedEventHandler(GH_DocumentServer sender, GH_Document doc);

    readonly List<GH_Document> m_documents = new List<GH_Document>();

    public event DocumentAddedEventHandler DocumentAdded;
    public event DocumentRemovedEventHandler DocumentRemoved;

    public int DocumentCount => m_documents.Count;

    public GH_Document this[int index] => m_documents[index];

    public void AddDocument(GH_Document document)
    {
      m_documents.Add(document);
      DocumentAdded?.Invoke(this, document);
    }
  }
}
