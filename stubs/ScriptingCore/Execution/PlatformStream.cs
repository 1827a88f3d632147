// Stands in for the scripting runtime's platform streams: the process's own standard output and error.
using System;
using System.IO;

namespace Rhino.Runtime.Code.Execution
{
  public static class PlatformStream
  {
    public static Stream CreateOutput() => Console.OpenStandardOutput();

    public static Stream CreateError() => Console.OpenStandardError();
  }
}
