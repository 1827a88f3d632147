// Stands in for the host SDK's Rhino.Display.Color4f: a colour with float channels from 0 to 1.
using System.Drawing;

namespace Rhino.Display
{
  public struct Color4f
  {
    public Color4f(Color color)
    {
      R = color.R / 255f;
      G = color.G / 255f;
      B = color.B / 255f;
      A = color.A / 255f;
    }

    public float R;
    public float G;
    public float B;
    public float A;

    public Color AsSystemColor()
    {
      return Color.FromArgb((int)(A * 255 + 0.5f), (int)(R * 255 + 0.5f), (int)(G * 255 + 0.5f), (int)(B * 255 + 0.5f));
    }
  }
}
