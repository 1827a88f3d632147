// Stands in for the host SDK's Rhino.DocumentEventArgs and RhinoDoc's document events: the document an event is about.
namespace Rhino
{
  public class DocumentEventArgs : System.EventArgs
  {
    public DocumentEventArgs(RhinoDoc document) { Document = document; }

    public RhinoDoc Document { get; }
  }

  public partial class RhinoDoc
  {
    /// <summary>Raised when another document becomes the active one; the host stand-in keeps one document, so it stays active.</summary>
    public static event System.EventHandler<DocumentEventArgs> ActiveDocumentChanged;
  }
}
