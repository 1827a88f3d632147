// Stands in for the scripting runtime's platform error notice: an error the host platform reports, and which part of it raised it.
using System;

namespace Rhino.Runtime.Code.Platform
{
  public enum PlatfromErrorSource
  {
    World,
    Visual,
    Executioner,
  }

  public sealed class PlatfromErrorArgs : EventArgs
  {
    public string SourceName { get; }
    public PlatfromErrorSource Source { get; }
    public Exception Exception { get; }

    public PlatfromErrorArgs(string sourceName, PlatfromErrorSource source, Exception exception)
    {
      SourceName = sourceName;
      Source = source;
      Exception = exception;
    }
  }
}
