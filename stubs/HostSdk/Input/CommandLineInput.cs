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
      Wake();
    }

    static readonly object s_lock = new object();

    // Wakes the readers waiting for a line: one was queued or read from standard input.
    static void Wake()
    {
      lock (s_lock)
        System.Threading.Monitor.PulseAll(s_lock);
    }

    // The readers waiting for a line, the one that asked last at the end: it takes the next line, and the others wait on
    // (a question asked while the command line waits is answered first).
    static readonly System.Collections.Generic.List<object> s_readers = new System.Collections.Generic.List<object>();

    // A read of standard input that a queued line came before; its line is the next one read.
    static System.Threading.Tasks.Task<string> s_pending;

    /// <summary>The next line of the command line, untrimmed: a queued script line (scripted), else the next line of standard input (null once input has ended).</summary>
    internal static string NextLine(out bool scripted)
    {
      var reader = new object();
      lock (s_lock)
      {
        s_readers.Add(reader);
        try
        {
          while (true)
          {
            if (s_readers[s_readers.Count - 1] == reader)
            {
              scripted = s_script.TryDequeue(out string queued);
              if (scripted)
                return queued;
              if (s_pending is null)
              {
                s_pending = System.Threading.Tasks.Task.Run(() => Console.In.ReadLine());
                s_pending.ContinueWith(_ => Wake());
              }
              if (s_pending.IsCompleted)
              {
                string line = s_pending.Result;
                s_pending = null;
                return line;
              }
            }
            System.Threading.Monitor.Wait(s_lock);
          }
        }
        finally
        {
          s_readers.Remove(reader);
          System.Threading.Monitor.PulseAll(s_lock);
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
