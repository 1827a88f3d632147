// Stands in for the scripting runtime's corrupt environment error: an environment whose packages can no longer be restored until the host restarts.
using System;

namespace Rhino.Runtime.Code.Environments
{
  public sealed class CorruptEnvironException : Exception
  {
    public CorruptEnvironException(string message) : base(message) { }
  }
}
