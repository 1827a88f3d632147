// Stands in for the host SDK's Rhino.Runtime.InteropWrappers.StringHolder: a string the native core would fill; with no core it stays empty.
using System;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringHolder : IDisposable
  {
    public IntPtr NonConstPointer()
    {
      return IntPtr.Zero;
    }

    public override string ToString()
    {
      return string.Empty;
    }

    public void Dispose()
    {
    }
  }
}
