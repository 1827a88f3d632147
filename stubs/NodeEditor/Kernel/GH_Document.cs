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
    public event EventHandler<GH_SolutionEventArgs> SolutionStart;
    public event EventHandler<GH_SolutionEventArgs> SolutionEnd;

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

    /// <summary>The object of the id: a top-level object or a parameter of a component.</summary>
    public IGH_DocumentObject FindObject(Guid id, bool ignoreIndex) =>
      m_objects.FirstOrDefault(o => o.InstanceGuid == id) ?? m_objects.OfType<IGH_Component>().SelectMany(c => c.Params).FirstOrDefault(p => p.InstanceGuid == id);

    /// <summary>Whether any document solves; while off, solution requests are ignored.</summary>
    public static bool EnableSolutions { get; set; } = true;

    public bool IsFilePathDefined => !string.IsNullOrEmpty(FilePath);

    /// <summary>Marks the document as changed since it was last saved.</summary>
    public void Modified() => IsModified = true;

    public void RecordUndoEvent(string name) => UndoRecords.Add(name);

    /// <summary>Solves every component in document order; a request made while solving is ignored.</summary>
    public void NewSolution(bool expireAllObjects)
    {
      if (m_solving || !Enabled || !EnableSolutions)
        return;
      m_solving = true;
      SolutionStart?.Invoke(this, new GH_SolutionEventArgs(this));
      try
      {
        // Components compute; parameters on their own (floating) collect their sources' data.
        foreach (var obj in m_objects.ToList())
        {
          if (obj is GH_Component component)
            component.ComputeData();
          else if (obj is IGH_Param param && param.Kind == GH_ParamKind.floating)
          {
            param.ClearData();
            param.CollectData();
          }
        }
      }
      finally
      {
        m_solving = false;
        SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this));
      }
    }
  }
}
