// Stands in for the host SDK's Rhino.UI.Fonts: the fonts the host's Windows Forms screens use, from the system's dialog font.
using System.Drawing;

namespace Rhino.UI
{
  public static class Fonts
  {
    public static Font NormalFont { get; } = new Font(SystemFonts.MessageBoxFont.FontFamily, 9f);
    public static Font SmallFont { get; } = new Font(SystemFonts.MessageBoxFont.FontFamily, 8f);
    public static Font BoldHeadingFont { get; } = new Font(SystemFonts.MessageBoxFont.FontFamily, 12f, FontStyle.Bold);
  }
}
