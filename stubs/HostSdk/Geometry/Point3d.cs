// Stands in for the host SDK's Rhino.Geometry.Point3d: a point with double coordinates.
namespace Rhino.Geometry
{
  public struct Point3d
  {
    public Point3d(double x, double y, double z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public double X;
    public double Y;
    public double Z;

    /// <summary>X, Y and Z by index 0, 1 and 2.</summary>
    public double this[int index]
    {
      get { return index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new System.IndexOutOfRangeException(); }
      set
      {
        if (index == 0) X = value;
        else if (index == 1) Y = value;
        else if (index == 2) Z = value;
        else throw new System.IndexOutOfRangeException();
      }
    }

    /// <summary>The point that marks "no point": every coordinate is the unset value.</summary>
    public static Point3d Unset { get { return new Point3d(UnsetValue, UnsetValue, UnsetValue); } }

    const double UnsetValue = -1.23432101234321e+308;

    /// <summary>True when no coordinate is unset or not a finite number.</summary>
    public bool IsValid
    {
      get
      {
        foreach (double v in new[] { X, Y, Z })
          if (v == UnsetValue || double.IsNaN(v) || double.IsInfinity(v))
            return false;
        return true;
      }
    }

    public static Vector3d operator -(Point3d a, Point3d b)
    {
      return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public static Point3d operator +(Point3d a, Point3d b)
    {
      return new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }

    public static Point3d operator *(Point3d p, double t)
    {
      return new Point3d(p.X * t, p.Y * t, p.Z * t);
    }

    public static Point3d Origin { get { return new Point3d(0, 0, 0); } }

    public static Vector3d Subtract(Point3d a, Point3d b)
    {
      return a - b;
    }

    public static bool operator ==(Point3d a, Point3d b)
    {
      return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    }

    public static bool operator !=(Point3d a, Point3d b)
    {
      return !(a == b);
    }

    public override bool Equals(object obj)
    {
      return obj is Point3d p && this == p;
    }

    public override int GetHashCode()
    {
      return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    }

    public static Point3d operator +(Point3d p, Vector3d v)
    {
      return new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
    }
  }
}
