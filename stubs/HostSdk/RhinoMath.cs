// Stands in for the host SDK's Rhino.RhinoMath: tolerance comparisons.
using System;

namespace Rhino
{
  public static class RhinoMath
  {
    public const double ZeroTolerance = 2.3283064365386963e-10;

    public static bool EpsilonEquals(double x, double y, double epsilon)
    {
      return Math.Abs(x - y) <= epsilon;
    }
  }
}
