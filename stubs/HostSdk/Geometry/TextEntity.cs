// Stands in for the host SDK's Rhino.Geometry.TextEntity: a piece of text in the model.
namespace Rhino.Geometry
{
  public class TextEntity : GeometryBase
  {
    public string PlainText { get; set; }
  }
}
