// Stands in for the host SDK's Rhino.Runtime.CommonObject: a managed object over a native pointer, which the native core would hand out.
using System;

namespace Rhino.Runtime
{
  public abstract class CommonObject
  {
    internal IntPtr m_ptr = IntPtr.Zero;

    internal IntPtr ConstPointer()
    {
      return m_ptr;
    }

    internal IntPtr NonConstPointer()
    {
      return m_ptr;
    }
  }
}
