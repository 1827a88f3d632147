// Stands in for the host SDK's Rhino.UI.UiColors: the colours the host's Windows Forms screens draw with.
using System.Drawing;

namespace Rhino.UI
{
  public static class UiColors
  {
    public static Color Border => SystemColors.ControlDark;
  }
}
