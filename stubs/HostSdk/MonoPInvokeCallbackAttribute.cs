// Stands in for the host SDK's marker of managed methods that native code calls back (needed by ahead-of-time compilers).
using System;

namespace Rhino
{
  [AttributeUsage(AttributeTargets.Method)]
  sealed class MonoPInvokeCallbackAttribute : Attribute
  {
    public MonoPInvokeCallbackAttribute(Type delegateType)
    {
    }
  }
}
