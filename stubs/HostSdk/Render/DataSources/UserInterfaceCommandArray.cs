// Stands in for the host SDK's Rhino.Render.DataSources.UserInterfaceCommandArray: the context-menu commands the native core would fill.
using System;

namespace Rhino.Render.DataSources
{
  public class UserInterfaceCommandArray
  {
    internal IntPtr CppPointer { get { return IntPtr.Zero; } }
  }
}
