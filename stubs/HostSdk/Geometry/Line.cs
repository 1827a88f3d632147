// Stands in for the host SDK's Rhino.Geometry.Line: the segment between two points.
namespace Rhino.Geometry
{
  public struct Line
  {
    public Line(Point3d from, Point3d to)
    {
      From = from;
      To = to;
    }

    public Point3d From { get; set; }
    public Point3d To { get; set; }
  }
}
