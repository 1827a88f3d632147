// Stands in for the host SDK's open-document list: the host keeps one document, unnamed until saved.
namespace Rhino
{
  public partial class RhinoDoc
  {
    /// <summary>The document's file name; null while untitled.</summary>
    public string Name { get; set; }

    public static RhinoDoc[] OpenDocuments()
    {
      return new[] { ActiveDoc };
    }
  }
}
