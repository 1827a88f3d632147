// Stands in for the host SDK's Rhino.Geometry.Ellipse: an ellipse on a plane, centred at its origin, with its two radii along the plane's X and Y axes.
namespace Rhino.Geometry
{
  public struct Ellipse
  {
    public Ellipse(Plane plane, double radius1, double radius2)
    {
      Plane = plane;
      Radius1 = radius1;
      Radius2 = radius2;
    }

    public Plane Plane;
    public double Radius1;
    public double Radius2;

    /// <summary>The closed curve over the nine control points of the ellipse (its bounding rectangle's corners and side middles).</summary>
    public NurbsCurve ToNurbsCurve()
    {
      var points = new Point3d[9];
      for (int i = 0; i < 9; i++)
      {
        double angle = i * System.Math.PI / 4;
        double x = System.Math.Round(System.Math.Cos(angle) * System.Math.Sqrt(2)), y = System.Math.Round(System.Math.Sin(angle) * System.Math.Sqrt(2));
        points[i] = Plane.Origin + Plane.XAxis * (System.Math.Sign(x) * Radius1) + Plane.YAxis * (System.Math.Sign(y) * Radius2);
      }
      return new NurbsCurve(points);
    }
  }
}
