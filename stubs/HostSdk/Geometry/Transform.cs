// Stands in for the host SDK's Rhino.Geometry.Transform: a 4x4 matrix with real multiplication.
namespace Rhino.Geometry
{
  public struct Transform
  {
    public double M00, M01, M02, M03;
    public double M10, M11, M12, M13;
    public double M20, M21, M22, M23;
    public double M30, M31, M32, M33;

    public static Transform Identity
    {
      get
      {
        Transform xf = new Transform();
        xf.M00 = 1.0;
        xf.M11 = 1.0;
        xf.M22 = 1.0;
        xf.M33 = 1.0;
        return xf;
      }
    }

    public bool IsIdentity
    {
      get
      {
        return M00 == 1.0 && M01 == 0.0 && M02 == 0.0 && M03 == 0.0 &&
               M10 == 0.0 && M11 == 1.0 && M12 == 0.0 && M13 == 0.0 &&
               M20 == 0.0 && M21 == 0.0 && M22 == 1.0 && M23 == 0.0 &&
               M30 == 0.0 && M31 == 0.0 && M32 == 0.0 && M33 == 1.0;
      }
    }

    /// <summary>True when every entry is a finite number.</summary>
    public bool IsValid
    {
      get
      {
        double[] m = ToArray();
        for (int i = 0; i < m.Length; i++)
        {
          if (double.IsNaN(m[i]) || double.IsInfinity(m[i]))
            return false;
        }
        return true;
      }
    }

    /// <summary>Matrix product a*b: applied to a point, b acts first, then a.</summary>
    public static Transform operator *(Transform a, Transform b)
    {
      double[] x = a.ToArray();
      double[] y = b.ToArray();
      double[] r = new double[16];
      for (int row = 0; row < 4; row++)
      {
        for (int col = 0; col < 4; col++)
        {
          double sum = 0.0;
          for (int k = 0; k < 4; k++)
            sum += x[row * 4 + k] * y[k * 4 + col];
          r[row * 4 + col] = sum;
        }
      }
      return FromArray(r);
    }

    double[] ToArray()
    {
      return new double[]
      {
        M00, M01, M02, M03,
        M10, M11, M12, M13,
        M20, M21, M22, M23,
        M30, M31, M32, M33,
      };
    }

    static Transform FromArray(double[] m)
    {
      Transform xf = new Transform();
      xf.M00 = m[0]; xf.M01 = m[1]; xf.M02 = m[2]; xf.M03 = m[3];
      xf.M10 = m[4]; xf.M11 = m[5]; xf.M12 = m[6]; xf.M13 = m[7];
      xf.M20 = m[8]; xf.M21 = m[9]; xf.M22 = m[10]; xf.M23 = m[11];
      xf.M30 = m[12]; xf.M31 = m[13]; xf.M32 = m[14]; xf.M33 = m[15];
      return xf;
    }
  }
}
