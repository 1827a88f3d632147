// Stands in for the host's command-line input: a prompt is written and the next line (a queued script line, else standard input) is its answer.
using System;

namespace Rhino.Input
{
  internal static class CommandLineInput
  {
    internal const string Escape = "\u001b";

    /// <summary>True while a prompt waits for its answer.</summary>
    internal static bool IsReading { get; private set; }

    static readonly System.Collections.Concurrent.ConcurrentQueue<string> s_script = new System.Collections.Concurrent.ConcurrentQueue<string>();

    /// <summary>Queues a script's lines; the next prompts, or the command line when no prompt waits, read them before standard input. "!" cancels what is queued.</summary>
    internal static void Queue(string script)
    {
      foreach (string line in script.Split('\n'))
      {
        if (line.Trim() == "!")
          while (s_script.TryDequeue(out _)) { }
        else if (line.Trim().Length > 0)
          s_script.Enqueue(line.Trim());
      }
      s_queued.Set();
    }

    static readonly System.Threading.AutoResetEvent s_queued = new System.Threading.AutoResetEvent(false);

    // A read of standard input that a queued line came before; its line is the next one read.
    static System.Threading.Tasks.Task<string> s_pending;

    /// <summary>The next line of the command line, untrimmed: a queued script line (scripted), else the next line of standard input (null once input has ended).</summary>
    internal static string NextLine(out bool scripted)
    {
      while (true)
      {
        scripted = s_script.TryDequeue(out string queued);
        if (scripted)
          return queued;
        if (s_pending is null)
          s_pending = System.Threading.Tasks.Task.Run(() => Console.In.ReadLine());
        System.Threading.WaitHandle.WaitAny(new[] { ((IAsyncResult)s_pending).AsyncWaitHandle, s_queued });
        if (s_pending.IsCompleted && s_script.IsEmpty)
        {
          string line = s_pending.Result;
          s_pending = null;
          return line;
        }
      }
    }

    /// <summary>Writes the prompt and reads the next line, trimmed; null when input has ended or the line is Escape (an ESC character), which is the escape key pressed.</summary>
    internal static string ReadLine(string prompt)
    {
      Console.Write(prompt + ": ");
      string line;
      bool scripted;
      IsReading = true;
      try
      {
        line = NextLine(out scripted);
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
      if (scripted || Console.IsInputRedirected)
        Console.WriteLine(line);
      return line.Trim();
    }
  }
}
