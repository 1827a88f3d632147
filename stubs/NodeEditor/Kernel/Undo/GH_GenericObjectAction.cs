// Stands in for the node editor's Grasshopper.Kernel.Undo.Actions.GH_GenericObjectAction: undoes any change to an object by reading back the state it was written with.
using GH_IO.Serialization;

namespace Grasshopper.Kernel.Undo.Actions
{
  public class GH_GenericObjectAction : GH_ObjectUndoAction
  {
    GH_Archive m_state;

    public GH_GenericObjectAction(IGH_DocumentObject obj) : base(obj.InstanceGuid)
    {
      m_state = Capture(obj);
    }

    public override bool ExpiresSolution => true;

    static GH_Archive Capture(IGH_DocumentObject obj)
    {
      var archive = new GH_Archive();
      obj.Write(archive.CreateTopLevelNode("Object"));
      return archive;
    }

    /// <summary>Puts the kept state back and keeps the one it replaces, so redo swaps them again.</summary>
    void Swap(IGH_DocumentObject obj)
    {
      var current = Capture(obj);
      obj.Read(m_state.GetRootNode);
      m_state = current;
    }

    protected override void Object_Undo(GH_Document doc, IGH_DocumentObject obj) => Swap(obj);

    protected override void Object_Redo(GH_Document doc, IGH_DocumentObject obj) => Swap(obj);
  }
}
