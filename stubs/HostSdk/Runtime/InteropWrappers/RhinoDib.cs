// Stands in for the host SDK's Rhino.Runtime.InteropWrappers.RhinoDib: turns a native bitmap into a managed one; with no native core there is none to turn.
using System;
using System.Drawing;

namespace Rhino.Runtime.InteropWrappers
{
  public static class RhinoDib
  {
    internal static Bitmap ToBitmap(IntPtr pRhinoDib, bool deleteDib)
    {
      return null;
    }
  }
}
