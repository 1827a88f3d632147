// Stands in for the host SDK's Rhino.Geometry.Rectangle3d: a rectangle on a plane, from the plane's origin along its X and Y axes.
namespace Rhino.Geometry
{
  public struct Rectangle3d
  {
    public Rectangle3d(Plane plane, double width, double height)
    {
      Plane = plane;
      Width = width;
      Height = height;
    }

    public Plane Plane;
    public double Width;
    public double Height;

    public Point3d Corner(int index)
    {
      double x = index == 1 || index == 2 ? Width : 0;
      double y = index == 2 || index == 3 ? Height : 0;
      return Plane.Origin + Plane.XAxis * x + Plane.YAxis * y;
    }

    /// <summary>The closed outline: the four corners and the first again.</summary>
    public NurbsCurve ToNurbsCurve()
    {
      return new NurbsCurve(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });
    }
  }
}
