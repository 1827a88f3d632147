// Stands in for the node editor's Grasshopper.Kernel.Undo: undo records of a document, each holding actions that undo and redo a change to one object.
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Undo
{
  public abstract class GH_ObjectUndoAction
  {
    protected GH_ObjectUndoAction(Guid objectId)
    {
      ObjectId = objectId;
    }

    public Guid ObjectId { get; }

    /// <summary>Whether undoing or redoing the change needs the document to solve again.</summary>
    public virtual bool ExpiresSolution => false;

    protected abstract void Object_Undo(GH_Document doc, IGH_DocumentObject obj);

    protected abstract void Object_Redo(GH_Document doc, IGH_DocumentObject obj);

    /// <summary>Undoes the change on the document's object of this action; false when the object is gone.</summary>
    public bool Undo(GH_Document doc) => Apply(doc, Object_Undo);

    public bool Redo(GH_Document doc) => Apply(doc, Object_Redo);

    bool Apply(GH_Document doc, Action<GH_Document, IGH_DocumentObject> action)
    {
      var obj = doc.FindObject(ObjectId, false);
      if (obj == null)
        return false;
      action(doc, obj);
      return true;
    }
  }

  public class GH_UndoRecord
  {
    public GH_UndoRecord(string name, params GH_ObjectUndoAction[] actions)
    {
      Name = name;
      Actions = new List<GH_ObjectUndoAction>(actions);
    }

    public string Name { get; }

    public List<GH_ObjectUndoAction> Actions { get; }
  }

  public class GH_UndoUtil
  {
    readonly GH_Document m_document;

    internal GH_UndoUtil(GH_Document document)
    {
      m_document = document;
    }

    /// <summary>The records with actions, newest last.</summary>
    public List<GH_UndoRecord> Records { get; } = new List<GH_UndoRecord>();

    public void RecordEvent(GH_UndoRecord record)
    {
      Records.Add(record);
      m_document.RecordUndoEvent(record.Name);
    }

    public void RecordPreviewEvent(string name, IGH_DocumentObject obj) => m_document.RecordUndoEvent(name);

    public void CreateAddObjectEvent(string name, IGH_DocumentObject obj) => m_document.RecordUndoEvent(name);
  }
}

namespace Grasshopper.Kernel
{
  public partial class GH_Document
  {
    Undo.GH_UndoUtil m_undoUtil;

    public Undo.GH_UndoUtil UndoUtil => m_undoUtil ??= new Undo.GH_UndoUtil(this);
  }
}
