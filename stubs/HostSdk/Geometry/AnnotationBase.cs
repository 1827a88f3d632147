// Stands in for the host SDK's Rhino.Geometry.AnnotationBase with its kinds (AnnotationType) and the annotation classes callers name: leaders, dimensions and center marks.
namespace Rhino.Geometry
{
  public enum AnnotationType
  {
    Unknown = 0,
    Aligned,
    Angular,
    Diameter,
    Radius,
    Rotated,
    Ordinate,
    CenterMark,
    Text,
    Leader,
  }

  public abstract class AnnotationBase : GeometryBase
  {
    public abstract AnnotationType AnnotationType { get; }

    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Annotation; } }
  }

  public class Leader : AnnotationBase
  {
    public override AnnotationType AnnotationType { get { return AnnotationType.Leader; } }
  }

  public abstract class Dimension : AnnotationBase
  {
  }

  public class LinearDimension : Dimension
  {
    /// <summary>
    /// Always Aligned in this stub, while the host SDK's linear dimension can also report Rotated.
    /// </summary>
    public override AnnotationType AnnotationType { get { return AnnotationType.Aligned; } }
  }

  public class AngularDimension : Dimension
  {
    public override AnnotationType AnnotationType { get { return AnnotationType.Angular; } }
  }

  public class RadialDimension : Dimension
  {
    /// <summary>
    /// Also fixed; the host SDK's can report Diameter.
    /// </summary>
    public override AnnotationType AnnotationType { get { return AnnotationType.Radius; } }
  }

  public class OrdinateDimension : Dimension
  {
    public override AnnotationType AnnotationType { get { return AnnotationType.Ordinate; } }
  }

  public class Centermark : Dimension
  {
    public override AnnotationType AnnotationType { get { return AnnotationType.CenterMark; } }
  }
}
