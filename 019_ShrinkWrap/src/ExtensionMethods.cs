/*
 * Flattens a Rhino 4x4 Transform into a new 16-element double array, in row-major or column-major
 * order depending on the flag.
 */
using Rhino.Geometry;

namespace ShrinkWrap {

internal static class ExtensionMethods
{
    //Returns a matrix as an array of doubles.
    public static double[] ToDoubleArray(this Transform xform, bool rowDominant)
    {
      double[] array = new double[16];
      // Row-major: each run of four entries is one matrix row, so array[1] holds M01 and array[4]
      // holds M10.
      if (rowDominant)
      {
        array[0] = xform.M00;   array[1] = xform.M01;   array[2] = xform.M02;   array[3] = xform.M03;
        array[4] = xform.M10;   array[5] = xform.M11;   array[6] = xform.M12;   array[7] = xform.M13;
        array[8] = xform.M20;   array[9] = xform.M21;   array[10] = xform.M22;  array[11] = xform.M23;
        array[12] = xform.M30;  array[13] = xform.M31;  array[14] = xform.M32;  array[15] = xform.M33;
      }
      else
      {
        // Column-major: each run of four entries is one column, so array[1] holds M10 and array[4]
        // holds M01.
        array[0] = xform.M00;  array[1] = xform.M10;  array[2] = xform.M20;  array[3] = xform.M30;
        array[4] = xform.M01;  array[5] = xform.M11;  array[6] = xform.M21;  array[7] = xform.M31;
        array[8] = xform.M02;  array[9] = xform.M12;  array[10] = xform.M22; array[11] = xform.M32;
        array[12] = xform.M03; array[13] = xform.M13; array[14] = xform.M23; array[15] = xform.M33;
      }
      return array;
    }

}
}
