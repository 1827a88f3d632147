// Stands in for the host SDK's Rhino.Geometry.TextEntity: a piece of text in the model.
namespace Rhino.Geometry
{
  public class TextEntity : AnnotationBase
  {
    public override AnnotationType AnnotationType { get { return AnnotationType.Text; } }

    public string PlainText { get; set; }
  }
}
