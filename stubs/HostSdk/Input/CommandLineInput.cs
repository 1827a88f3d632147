// Stands in for the host's command-line input: a prompt is written and the next line of standard input is its answer.
using System;

namespace Rhino.Input
{
  internal static class CommandLineInput
  {
    internal const string Escape = "\u001b";

    /// <summary>True while a prompt waits for its answer.</summary>
    internal static bool IsReading { get; private set; }

    /// <summary>Writes the prompt and reads the next line, trimmed; null when input has ended or the line is Escape (an ESC character), which is the escape key pressed.</summary>
    internal static string ReadLine(string prompt)
    {
      Console.Write(prompt + ": ");
      string line;
      IsReading = true;
      try
      {
        line = Console.In.ReadLine();
        if (line == Escape)
        {
          RhinoApp.OnEscapeKeyPressed();
          line = null;
        }
      }
      finally
      {
        IsReading = false;
      }
      if (line == null)
      {
        Console.WriteLine();
        return null;
      }
      if (Console.IsInputRedirected)
        Console.WriteLine(line);
      return line.Trim();
    }
  }
}
