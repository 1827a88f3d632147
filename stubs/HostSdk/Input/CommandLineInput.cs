// Stands in for the host's command-line input: a prompt is written and the next line of standard input is its answer.
using System;

namespace Rhino.Input
{
  internal static class CommandLineInput
  {
    internal const string Escape = "\u001b";

    /// <summary>True while a prompt waits for its answer.</summary>
    internal static bool IsReading { get; private set; }

    static readonly System.Collections.Concurrent.ConcurrentQueue<string> s_script = new System.Collections.Concurrent.ConcurrentQueue<string>();

    /// <summary>Queues a script's lines; the next prompts read them before standard input. "!" cancels what is queued.</summary>
    internal static void Queue(string script)
    {
      foreach (string line in script.Split('\n'))
      {
        if (line.Trim() == "!")
          while (s_script.TryDequeue(out _)) { }
        else if (line.Trim().Length > 0)
          s_script.Enqueue(line.Trim());
      }
    }

    /// <summary>Writes the prompt and reads the next line, trimmed; null when input has ended or the line is Escape (an ESC character), which is the escape key pressed.</summary>
    internal static string ReadLine(string prompt)
    {
      Console.Write(prompt + ": ");
      if (s_script.TryDequeue(out string queued))
      {
        Console.WriteLine(queued);
        return queued;
      }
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
