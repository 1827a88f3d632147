// Stands in for the host SDK's Rhino.UI.MouseState: the mouse event a screen-space object gets.
using System;

namespace Rhino.UI
{
  public class MouseState
  {
    internal MouseState(IntPtr pMouseEventArgs)
    {
    }
  }
}
