/*
 * Lets IronPython index Rhino Plane, Color and Line values. Each index maps to a fixed member. Any
 * other index, including a negative one, throws IndexOutOfRangeException, so p[-1] does not wrap
 * around.
 */
using Microsoft.Scripting.Runtime;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace RhinoCodePlatform.Rhino3D.Languages;

public static class TelteRaPython2IterExtension
{
  [ImplicitConversionMethod, SpecialName]
  public static object __getitem__(Plane pl, int index)
  {
    // Index 0 is the origin, and 1 to 3 are the X, Y and Z axes.
    if (index == 0)
      return pl.Origin;

    if (1 == index)
      return pl.XAxis;

    if (2 == index)
      return pl.YAxis;

    if (3 == index)
      return pl.ZAxis;

    throw new IndexOutOfRangeException("Index cannot be negative or larger than 3.");
  }

  [ImplicitConversionMethod, SpecialName]
  public static object __getitem__(Color col, int index)
  {
    // Channels come in R, G, B, A order, so col[3] is alpha, not red.
    if (index == 0)
      return col.R;

    if (1 == index)
      return col.G;

    if (2 == index)
      return col.B;

    if (3 == index)
      return col.A;

    throw new IndexOutOfRangeException("Index cannot be negative or larger than 3.");
  }


  [ImplicitConversionMethod, SpecialName]
  public static object __getitem__(Line line, int index)
  {
    // Index 0 is the start point and 1 is the end point.
    if (index == 0)
      return line.From;

    if (1 == index)
      return line.To;

    throw new IndexOutOfRangeException("Index cannot be negative or larger than 1.");
  }
}
