// Stands in for the host SDK's Rhino.UI Eto window extensions.
using Eto.Forms;

namespace Rhino.UI
{
  public static class EtoExtensions
  {
    /// <summary>Once shown, the window drops an owner that fills the screen, so it is not kept behind it.</summary>
    public static void ClearOwnerWhenFullScreen(this Window window)
    {
      window.Shown += (sender, e) =>
      {
        if (window.Owner != null && window.Owner.WindowState == WindowState.Maximized)
          window.Owner = null;
      };
    }
  }
}
