// Stands in for the host SDK's application object: its command line is the standard output.
using System;

namespace Rhino
{
  public static class RhinoApp
  {
    /// <summary>Writes a line to the host's command line.</summary>
    public static void WriteLine(string message)
    {
      Console.Out.WriteLine(message);
    }
  }
}
