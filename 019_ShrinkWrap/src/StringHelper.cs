/*
 * Owns a native string buffer whose handle is passed to native calls that write text into it.
 * ToString copies that text into a managed string, and the buffer is freed once, by Dispose or by
 * the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace ShrinkWrap {
  internal class StringHelper : IDisposable
  {
#region members
    IntPtr m_ptr = IntPtr.Zero;
#endregion
    
#region constructors
    public StringHelper()
    {
      m_ptr = UnsafeNativeMethods.VDB_String_New();
    }
#endregion

#region overrides

    public override string ToString()
    {
      IntPtr str_ptr = UnsafeNativeMethods.VDB_String_Get(m_ptr);
      // PtrToStringUni reads UTF-16 characters up to the null terminator, and returns null for a
      // zero pointer.
      return Marshal.PtrToStringUni(str_ptr);
    }

#endregion

#region pointer usage

    public IntPtr ConstPointer()
    {
      return m_ptr;
    }

    public IntPtr NonConstPointer()
    {
      return m_ptr;
    }
#endregion

#region IDisposable members

    public void Dispose()
    {
      InternalDispose();
      GC.SuppressFinalize(this);
    }

    ~StringHelper()
    {
      InternalDispose();
    }

    private void InternalDispose()
    {
      // Zeroing the handle after deletion keeps a repeated Dispose, or the finalizer after
      // Dispose, from freeing the buffer again.
      if (IntPtr.Zero != m_ptr)
      {
        UnsafeNativeMethods.VDB_String_Delete(m_ptr);
        m_ptr = IntPtr.Zero;
      }
    }
#endregion
  }
}
