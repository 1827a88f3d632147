// Stands in for the host SDK's Rhino.Runtime.InteropWrappers.SimpleArrayGuid: a native array of ids, which the missing core would fill.
using System;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayGuid : IDisposable
  {
    public IntPtr NonConstPointer()
    {
      return IntPtr.Zero;
    }

    public void Dispose()
    {
    }
  }
}
