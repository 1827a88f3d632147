// Stands in for the node editor's Grasshopper.Kernel.GH_Document: the objects of a definition, solved in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public partial class GH_Document
  {
    readonly List<IGH_DocumentObject> m_objects = new List<IGH_DocumentObject>();
    bool m_solving;

    public Guid DocumentID { get; } = Guid.NewGuid();

    public string FilePath { get; set; } = string.Empty;

    public IList<IGH_DocumentObject> Objects => m_objects.AsReadOnly();

    public event EventHandler<GH_DocObjectEventArgs> ObjectsAdded;
    public event EventHandler<GH_DocObjectEventArgs> ObjectsDeleted;

    /// <summary>The undo records, newest last.</summary>
    public List<string> UndoRecords { get; } = new List<string>();

    public bool AddObject(IGH_DocumentObject obj, bool update) => AddObject(obj, update, m_objects.Count);

    public bool AddObject(IGH_DocumentObject obj, bool update, int index)
    {
      if (obj == null || m_objects.Contains(obj))
        return false;
      m_objects.Insert(Math.Min(index, m_objects.Count), obj);
      if (obj is GH_DocumentObject docObject)
      {
        docObject.SetDocument(this);
        docObject.AddedToDocument(this);
      }
      ObjectsAdded?.Invoke(this, new GH_DocObjectEventArgs(new[] { obj }));
      return true;
    }

    public bool RemoveObject(IGH_DocumentObject obj, bool update)
    {
      if (!m_objects.Remove(obj))
        return false;
      if (obj is GH_DocumentObject docObject)
      {
        docObject.RemovedFromDocument(this);
        docObject.SetDocument(null);
      }
      ObjectsDeleted?.Invoke(this, new GH_DocObjectEventArgs(new[] { obj }));
      return true;
    }

    public GH_PreviewMode PreviewMode { get; set; } = GH_PreviewMode.Shaded;

    /// <summary>Removes every object from the document.</summary>
    public void Dispose()
    {
      foreach (var obj in m_objects.ToList())
        RemoveObject(obj, false);
    }

    /// <summary>Whether the document solves; a disabled document ignores solution requests.</summary>
    public bool Enabled { get; set; } = true;

    public IGH_DocumentObject FindObject(Guid id, bool ignoreIndex) => m_objects.FirstOrDefault(o => o.InstanceGuid == id);

    public void RecordUndoEvent(string name) => UndoRecords.Add(name);

    /// <summary>Solves every component in document order; a request made while solving is ignored.</summary>
    public void NewSolution(bool expireAllObjects)
    {
      if (m_solving || !Enabled)
        return;
      m_solving = true;
      try
      {
        foreach (var component in m_objects.OfType<GH_Component>().ToList())
          component.ComputeData();
      }
      finally
      {
        m_solving = false;
      }
    }
  }
}
