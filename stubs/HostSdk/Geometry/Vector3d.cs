// Stands in for the host SDK's Rhino.Geometry.Vector3d: a vector with double components and its arithmetic.
using System;

namespace Rhino.Geometry
{
  public struct Vector3d
  {
    public Vector3d(double x, double y, double z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public double X;
    public double Y;
    public double Z;

    public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

    /// <summary>True when every component is within the tolerance of zero.</summary>
    public bool IsTiny(double tolerance)
    {
      return Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
    }

    /// <summary>Scales the vector to length 1; a zero vector stays as it is and false comes back.</summary>
    public bool Unitize()
    {
      double length = Length;
      if (length == 0.0)
        return false;
      X /= length;
      Y /= length;
      Z /= length;
      return true;
    }

    public static Vector3d CrossProduct(Vector3d a, Vector3d b)
    {
      return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    /// <summary>The angle between two vectors in radians (0 to pi).</summary>
    public static double VectorAngle(Vector3d a, Vector3d b)
    {
      double lengths = a.Length * b.Length;
      if (lengths == 0.0)
        return 0.0;
      double cos = (a * b) / lengths;
      return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos)));
    }

    /// <summary>The dot product.</summary>
    public static double operator *(Vector3d a, Vector3d b)
    {
      return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    }

    public static Vector3d operator *(double t, Vector3d v)
    {
      return new Vector3d(t * v.X, t * v.Y, t * v.Z);
    }

    public static Vector3d operator *(Vector3d v, double t)
    {
      return t * v;
    }

    public static Vector3d operator +(Vector3d a, Vector3d b)
    {
      return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }

    public static Vector3d operator -(Vector3d a, Vector3d b)
    {
      return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    /// <summary>The vector that marks "no vector": every component is the unset value.</summary>
    public static Vector3d Unset { get { return new Vector3d(-1.23432101234321e+308, -1.23432101234321e+308, -1.23432101234321e+308); } }

    public static bool operator ==(Vector3d a, Vector3d b)
    {
      return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    }

    public static bool operator !=(Vector3d a, Vector3d b)
    {
      return !(a == b);
    }

    public override bool Equals(object obj)
    {
      return obj is Vector3d v && this == v;
    }

    public override int GetHashCode()
    {
      return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
    }
  }
}
