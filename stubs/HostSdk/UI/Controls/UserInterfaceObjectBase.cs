// Stands in for the host SDK's Rhino.UI.Controls.UserInterfaceObjectBase: a screen-space object's place and size.
using System.Drawing;

namespace Rhino.UI.Controls
{
  public abstract class UserInterfaceObjectBase
  {
    public Point Location { get; set; }

    public Size Size { get; set; }
  }
}
