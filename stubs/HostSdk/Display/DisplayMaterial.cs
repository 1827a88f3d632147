// Stands in for the host SDK's Rhino.Display.DisplayMaterial: colours and finish a shaded preview is drawn with.
using System.Drawing;

namespace Rhino.Display
{
  public class DisplayMaterial
  {
    public Color Diffuse { get; set; }
    public Color Specular { get; set; }
    public Color Emission { get; set; }
    public double Transparency { get; set; }
    public double Shine { get; set; }
    public bool IsTwoSided { get; set; }
  }
}
