// Stands in for the host's Rhino.UI Eto window extension ClearOwnerWhenFullScreen.
using Eto.Forms;

namespace Rhino.UI
{
  public static class EtoWindowExtensions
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
