// Stands in for the host SDK's Rhino.Render.Variant: a value passed to and from the native core, kept managed here.
using System;

namespace Rhino.Render
{
  public class Variant
  {
    readonly object m_value;

    public Variant()
    {
    }

    public Variant(object value)
    {
      m_value = value;
    }

    public object AsObject()
    {
      return m_value;
    }

    internal IntPtr ConstPointer()
    {
      return IntPtr.Zero;
    }

    internal IntPtr NonConstPointer()
    {
      return IntPtr.Zero;
    }
  }
}
