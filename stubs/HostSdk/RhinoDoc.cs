// Stands in for the host SDK's document: the host keeps one document open, the active one.
namespace Rhino
{
  public class RhinoDoc
  {
    RhinoDoc()
    {
    }

    /// <summary>The document commands run on.</summary>
    public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

    /// <summary>The document's views.</summary>
    public Display.ViewTable Views { get; } = new Display.ViewTable();
  }
}
