// Stands in for the node editor's GUI image resources: blank images of the sizes the code draws.
using System.Drawing;

namespace Grasshopper.My.Resources
{
  public static class Res_GUI
  {
    public static Bitmap LayoutDeleteActive_20x20 => new Bitmap(20, 20);
  }
}
