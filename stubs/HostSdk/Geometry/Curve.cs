// Stands in for the host SDK's Rhino.Geometry.Curve and the curve kinds callers make: polyline curves (nurbs curves here keep their control points the same way) and arc curves.
namespace Rhino.Geometry
{
  public abstract class Curve : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Curve; } }
  }

  public class PolylineCurve : Curve
  {
    readonly Polyline m_points;

    public PolylineCurve(System.Collections.Generic.IEnumerable<Point3d> points)
    {
      m_points = new Polyline(points);
    }

    public int PointCount { get { return m_points.Count; } }

    public Point3d Point(int index)
    {
      return m_points[index];
    }
  }

  public class NurbsCurve : PolylineCurve
  {
    public NurbsCurve(System.Collections.Generic.IEnumerable<Point3d> controlPoints) : base(controlPoints)
    {
    }
  }

  public class ArcCurve : Curve
  {
    public ArcCurve(Arc arc)
    {
      Arc = arc;
    }

    public ArcCurve(Circle circle) : this(new Arc(circle, 2.0 * System.Math.PI))
    {
    }

    public Arc Arc { get; }
  }
}
