using System;
using System.Drawing;

namespace RhinoWindows.Forms
{
  public static class Dpi
  {
    /// <summary>
    /// The screen's DPI as a percentage of 96 DPI: 100 at 96 DPI, 150 at 144 DPI.
    /// </summary>
    public static int DpiScale()
    {
      using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
        return (int)Math.Round(graphics.DpiX * 100.0 / 96.0);
    }

    /// <summary>
    /// A size in pixels at 96 DPI scaled to the screen's DPI, rounded.
    /// </summary>
    public static int ScaleInt(int value)
    {
      return (int)Math.Round(value * DpiScale() / 100.0);
    }
  }
}
