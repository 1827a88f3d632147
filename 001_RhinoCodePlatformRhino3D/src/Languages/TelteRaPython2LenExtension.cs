/*
 * Gives IronPython len() for Rhino point, vector, Plane, Color, Interval and Line values. Each
 * method ignores its argument and returns a fixed count for its type. Plane, Color and Line match
 * the indices accepted by TelteRaPython2IterExtension.__getitem__.
 */
using Microsoft.Scripting.Runtime;
using Rhino.Geometry;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace RhinoCodePlatform.Rhino3D.Languages;

public static class TelteRaPython2LenExtension
{
  #region Vector

  #region Point2d

  /// <summary>
  /// Two components, X and Y; the same count applies to the float type Point2f.
  /// </summary>
  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Point2d pt)
  {
    return 2;
  }

  #endregion Point2d

  #region Point2f

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Point2f pt)
  {
    return 2;
  }

  #endregion Point2f

  #region Point3d

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Point3d pt)
  {
    // Three components, X, Y and Z, as for Point3f and the 3D vector types.
    return 3;
  }

  #endregion Point3d

  #region Point3f

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Point3f pt)
  {
    return 3;
  }

  #endregion Point3f

  #region Point4d

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Point4d pt)
  {
    // Four components, because the W weight counts alongside X, Y and Z.
    return 4;
  }

  #endregion Point4d

  #region Vector2d

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Vector2d pt)
  {
    return 2;
  }

  #endregion Vector2d

  #region Vector2f

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Vector2f pt)
  {
    return 2;
  }

  #endregion Vector2f

  #region Vector3d

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Vector3d pt)
  {
    return 3;
  }

  #endregion Vector3d

  #region Vector3f

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Vector3f pt)
  {
    return 3;
  }

  #endregion Vector3f
  #endregion Vector

  #region Plane

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Plane plane)
  {
    // Four, to match the origin and three axes at __getitem__ indices 0 to 3.
    return 4;
  }

  #endregion Plane

  #region Color

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Color col)
  {
    // Four channels, matching R, G, B, A at __getitem__ indices 0 to 3.
    return 4;
  }

  #endregion Color

  #region Interval

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Interval interval)
  {
    // Always 2 for an Interval, whatever its bounds.
    return 2;
  }

  #endregion Interval

  #region Line

  [ImplicitConversionMethod, SpecialName]
  public static int __len__(Line interval)
  {
    // Two, to match From and To at __getitem__ indices 0 and 1.
    return 2;
  }

  #endregion Line
}
