// Stands in for the host SDK's Rhino.Geometry.Box: a box given by a plane and its extents along the plane's axes.
namespace Rhino.Geometry
{
  public struct Box
  {
    /// <summary>A world-aligned box over a bounding box.</summary>
    public Box(BoundingBox bbox)
    {
      Plane = Plane.WorldXY;
      Min = bbox.Min;
      Max = bbox.Max;
    }

    public Plane Plane;
    public Point3d Min;
    public Point3d Max;

    public double Volume { get { return System.Math.Abs((Max.X - Min.X) * (Max.Y - Min.Y) * (Max.Z - Min.Z)); } }
  }
}
