// Stands in for the host SDK's Rhino.Input.Custom.GetPoint: the context a get-point callback reads.
using System;

namespace Rhino.Input.Custom
{
  public class GetPoint
  {
    internal string m_contextName;
    internal object m_contextObject;
    internal int m_callCount;

    internal IntPtr NonConstPointer()
    {
      return IntPtr.Zero;
    }
  }
}
