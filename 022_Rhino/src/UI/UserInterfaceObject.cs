/*
 * Concrete UI object whose constructor assigns the given position and size to Location and Size.
 */
using Rhino.UI.Controls;

namespace Rhino.UI
{
  public class UserInterfaceObject : UserInterfaceObjectBase
  {
    public UserInterfaceObject(System.Drawing.Point location, System.Drawing.Size size)
    {
      Location = location;
      Size = size;
    }
  }
}
