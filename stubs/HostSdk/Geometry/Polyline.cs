// Stands in for the host SDK's Rhino.Geometry.Polyline: an ordered list of points joined by straight segments.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class Polyline : Rhino.Collections.Point3dList
  {
    public Polyline()
    {
    }

    public Polyline(IEnumerable<Point3d> points)
    {
      AddRange(points);
    }

    /// <summary>The summed length of the segments.</summary>
    public double Length
    {
      get
      {
        double length = 0;
        for (int i = 1; i < Count; i++)
          length += (this[i] - this[i - 1]).Length;
        return length;
      }
    }
  }
}
