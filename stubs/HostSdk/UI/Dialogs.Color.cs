// Stands in for the host SDK's colour dialog: with no screen it is answered on the command line ("R,G,B" or "R,G,B,A" in 0..255; empty keeps the colour; anything else cancels).
using System.Windows.Forms;
using Rhino.Display;

namespace Rhino.UI
{
  public static partial class Dialogs
  {
    public static bool ShowColorDialog(IWin32Window parent, ref Color4f color, bool allowAlpha)
    {
      string line = Input.CommandLineInput.ReadLine(allowAlpha ? "Color (R,G,B,A)" : "Color (R,G,B)");
      if (line == null)
        return false;
      if (line.Length == 0)
        return true;
      var parts = line.Split(',');
      if (parts.Length != 3 && !(allowAlpha && parts.Length == 4))
        return false;
      var c = new int[] { 0, 0, 0, 255 };
      for (int i = 0; i < parts.Length; i++)
      {
        if (!int.TryParse(parts[i].Trim(), out c[i]) || c[i] < 0 || c[i] > 255)
          return false;
      }
      color = new Color4f(System.Drawing.Color.FromArgb(c[3], c[0], c[1], c[2]));
      return true;
    }
  }
}
