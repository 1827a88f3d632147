// Stands in for the host SDK's Rhino.Runtime.InteropWrappers.StringWrapper: a string handed to the native core, which is not here, so it stays managed.
using System;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringWrapper : IDisposable
  {
    readonly string m_text;

    public StringWrapper(string s)
    {
      m_text = s;
    }

    public IntPtr ConstPointer { get { return IntPtr.Zero; } }

    public IntPtr NonConstPointer { get { return IntPtr.Zero; } }

    public override string ToString()
    {
      return m_text;
    }

    public void Dispose()
    {
    }
  }
}
