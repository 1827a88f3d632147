// Stands in for the host's command-line input: a prompt is written and the next line of standard input is its answer.
using System;

namespace Rhino.Input
{
  internal static class CommandLineInput
  {
    /// <summary>Writes the prompt and reads the next line, trimmed; null when input has ended.</summary>
    internal static string ReadLine(string prompt)
    {
      Console.Write(prompt + ": ");
      string line = Console.In.ReadLine();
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
