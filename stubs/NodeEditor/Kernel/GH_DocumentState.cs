// Stands in for the node editor's document state: its event server, owner, context, nesting, host document, properties and selection.
namespace Grasshopper.Kernel
{
  public partial class GH_Document
  {
    public GH_DocumentEventServer EventServer { get; } = new GH_DocumentEventServer();

    /// <summary>The object that owns a nested document.</summary>
    public IGH_DocumentOwner Owner { get; set; }

    public GH_DocumentContext Context { get; set; } = GH_DocumentContext.None;

    public bool Nested { get; set; }

    public bool IsModified { get; set; }

    /// <summary>The host document the definition works in; the host's active one.</summary>
    public Rhino.RhinoDoc RhinoDocument => Rhino.RhinoDoc.ActiveDoc;

    public GH_DocumentProperties Properties { get; } = new GH_DocumentProperties();

    public void DeselectAll()
    {
      foreach (var obj in m_objects)
        if (obj.Attributes != null)
          obj.Attributes.Selected = false;
    }

    /// <summary>Solves the document; the mode says how the canvas is told (no canvas here).</summary>
    public void NewSolution(bool expireAllObjects, GH_SolutionMode mode) => NewSolution(expireAllObjects);
  }

  public class GH_DocumentEventServer
  {
    public bool Enabled { get; set; }
  }

  public class GH_DocumentProperties
  {
    /// <summary>Whether the document stays open after a run.</summary>
    public bool KeepOpen { get; set; }
  }

  public interface IGH_DocumentOwner
  {
    GH_Document OwnerDocument();
  }

  public enum GH_DocumentContext
  {
    None,
    Loaded,
    Unloaded,
    Lock,
    Unlock,
    Open,
    Close,
  }

  public enum GH_SolutionMode
  {
    Default,
    Silent,
    CommandLine,
  }
}
