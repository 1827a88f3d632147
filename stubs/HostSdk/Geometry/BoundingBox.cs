// Stands in for the host SDK's Rhino.Geometry.BoundingBox: an axis-aligned box with real arithmetic.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public struct BoundingBox
  {
    public BoundingBox(Point3d min, Point3d max)
    {
      Min = min;
      Max = max;
    }

    /// <summary>The box around the points; Empty when there are none.</summary>
    public BoundingBox(IEnumerable<Point3d> points)
    {
      this = Empty;
      foreach (Point3d p in points)
      {
        if (!IsValid)
        {
          Min = p;
          Max = p;
          continue;
        }
        Min = new Point3d(System.Math.Min(Min.X, p.X), System.Math.Min(Min.Y, p.Y), System.Math.Min(Min.Z, p.Z));
        Max = new Point3d(System.Math.Max(Max.X, p.X), System.Math.Max(Max.Y, p.Y), System.Math.Max(Max.Z, p.Z));
      }
    }

    public Point3d Min;
    public Point3d Max;

    /// <summary>A box with min above max, which is not valid.</summary>
    public static BoundingBox Empty { get { return new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0)); } }

    public static BoundingBox Unset { get { return new BoundingBox(Point3d.Unset, Point3d.Unset); } }

    /// <summary>True when both corners are set and min is not above max on any axis.</summary>
    public bool IsValid
    {
      get { return Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z; }
    }

    public Point3d Center { get { return (Min + Max) * 0.5; } }

    public Vector3d Diagonal { get { return Max - Min; } }

    /// <summary>The surface area of the box's six sides.</summary>
    public double Area
    {
      get
      {
        Vector3d d = Diagonal;
        return 2.0 * (d.X * d.Y + d.Y * d.Z + d.Z * d.X);
      }
    }

    /// <summary>Swaps min and max on the axes where they are reversed; false when a corner is unset.</summary>
    public bool MakeValid()
    {
      if (!Min.IsValid || !Max.IsValid)
        return false;
      var min = new Point3d(System.Math.Min(Min.X, Max.X), System.Math.Min(Min.Y, Max.Y), System.Math.Min(Min.Z, Max.Z));
      var max = new Point3d(System.Math.Max(Min.X, Max.X), System.Math.Max(Min.Y, Max.Y), System.Math.Max(Min.Z, Max.Z));
      Min = min;
      Max = max;
      return true;
    }

    /// <summary>Grows this box to hold the other; an invalid box takes the other as it is.</summary>
    public void Union(BoundingBox other)
    {
      if (!other.IsValid)
        return;
      this = IsValid ? new BoundingBox(new[] { Min, Max, other.Min, other.Max }) : other;
    }
  }
}
