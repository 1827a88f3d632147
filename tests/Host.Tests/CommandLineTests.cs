/*
 * Checks that typed lines answer the host program's questions. The first test starts the program
 * as a separate mono process on a fresh HOME and reads its output one character at a time. While
 * the program waits at its command prompt, the test sends four JSON requests over the program's
 * named pipe, types Yes to the question that appears, then types a command and closes input. It
 * then checks each reply and the printed output. The second test feeds console input to commands
 * run in this process to open a C# Script component's editor, then closes that editor with No
 * typed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using Eto.Forms;
using RhinoCodeEditor.Editor;
using Xunit;

namespace Host.Tests
{
  // Questions asked while the command line waits, and the editor's questions, are answered by the next line typed.
  public class CommandLineTests
  {
    /// <summary>
    /// Runs StartProgram.Once before any test of this class uses Program or the node editor.
    /// </summary>
    static CommandLineTests()
    {
      StartProgram.Once();
    }

    // The start program run as a user runs it, on a fresh home (IronPython asks to start); pipe requests come while the
    // command line waits, and the one Yes typed answers IronPython's question.
    [Fact]
    public void PipeRequestsWhileTheCommandLineWaitsAreAnsweredAndTheCommandLineGoesOn()
    {
      // An empty home folder, so the program starts as it does on its first run; it is deleted at
      // the end.
      var home = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(home);
      var start = new ProcessStartInfo("mono", $"\"{typeof(Program).Assembly.Location}\"")
      {
        UseShellExecute = false,
        RedirectStandardInput = true,
        RedirectStandardOutput = true,
      };
      start.EnvironmentVariables["HOME"] = home;
      // The NuGet package folder is passed on explicitly; without it, the child would look for
      // packages under the new, empty HOME.
      start.EnvironmentVariables["NUGET_PACKAGES"] = Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
      // Without DISPLAY the child process has no graphical display to use.
      start.EnvironmentVariables.Remove("DISPLAY");
      // Shared between the reader task and Shows, so every access is taken under a lock on it.
      var output = new StringBuilder();
      using (var host = Process.Start(start))
      {
        // the command line as typed: a prompt ends with no new line
        System.Threading.Tasks.Task.Run(() =>
        {
          // Read returns -1 only at the end of the stream, so this loop runs until the child
          // closes its output.
          for (int c; (c = host.StandardOutput.Read()) >= 0;)
            lock (output)
              output.Append((char)c);
        });
        // Polls the collected output every 100 ms for up to 120 seconds, and returns false if the
        // text never shows.
        bool Shows(string text)
        {
          for (var until = DateTime.Now.AddSeconds(120); DateTime.Now < until; System.Threading.Thread.Sleep(100))
            lock (output)
              if (output.ToString().Contains(text))
                return true;
          return false;
        }
        // the requests come while the command line waits
        Assert.True(Shows("Command: "));
        var replies = System.Threading.Tasks.Task.Run(() =>
        {
          // The pipe name is built from the child's process id.
          using (var client = new NamedPipeClientStream(".", $"rhinocode_remotepipe_{host.Id}", PipeDirection.InOut))
          {
            // Waits up to 120 seconds for the child to open its pipe.
            client.Connect(120000);
            var (writer, reader) = (new StreamWriter(client) { AutoFlush = true }, new StreamReader(client));
            // Each request is written as one line and one reply line is read before the next
            // request is sent. The requests are a C# sum of 1 to 10 (55), a Python list of squares
            // of 0 to 4, a C# syntax error, and a request of an unknown kind.
            return new[]
            {
              "{\"script\":{\"title\":\"sum.cs\",\"text\":\"int s = 0; for (int i = 1; i <= 10; i++) s += i; Console.Write(\\\"sum=\\\" + s);\"}}",
              "{\"script\":{\"title\":\"sq.py\",\"text\":\"print('py', [x*x for x in range(5)])\"}}",
              "{\"script\":{\"title\":\"bad.cs\",\"text\":\"int x = ;\"}}",
              "{\"hello\":1}",
            }.Select(request => { writer.WriteLine(request); return reader.ReadLine(); }).ToArray();
          }
        });
        // Yes is typed only once the question shows, so it is read as the answer and not as a
        // command.
        Assert.True(Shows("(Yes No)"));
        host.StandardInput.WriteLine("Yes");
        // On a timeout, the failure message shows the program's output up to that point.
        Assert.True(replies.Wait(120000), output.ToString());
        // Closing standard input after NodeLibraries lets the program run to its end, so
        // WaitForExit can return.
        host.StandardInput.WriteLine("NodeLibraries");
        host.StandardInput.Close();
        Assert.True(host.WaitForExit(60000));

        Assert.Equal("{\"ok\":true,\"output\":\"sum=55\"}", replies.Result[0]);
        Assert.StartsWith("{\"ok\":true,\"output\":\"py [0, 1, 4, 9, 16]", replies.Result[1]);
        Assert.StartsWith("{\"ok\":false,\"error\":\"Invalid expression term", replies.Result[2]);
        Assert.Equal("{\"ok\":false,\"error\":\"unknown request\"}", replies.Result[3]);
        // The Yes line was taken as the answer, so it never reached the command parser.
        Assert.DoesNotContain("Unknown command: Yes", output.ToString());
        // NodeLibraries is expected to have printed the name of the first library.
        Assert.Contains(NodeEditor.Libraries[0].Name + " ", output.ToString());
      }
      Directory.Delete(home, true);
    }

    // The component's editor asks to save before closing: No typed closes it.
    [Fact]
    public void AComponentsEditorClosedWithNoTypedIsClosed()
    {
      // The original console input is kept, so it can be restored in finally whatever the test
      // does.
      var stdin = Console.In;
      // These lines answer the prompts of NodeSolve and then NodeMenu; the last line picks the
      // menu item that opens the editor.
      Console.SetIn(new StringReader("C# Script\n\nx=2\ny=3\n\nOpen Script Editor\n"));
      try
      {
        // The windows open before the commands, so the new editor window can be found as the
        // difference.
        var shown = Application.Instance.Windows.ToList();
        Program.RunCommand("NodeSolve");
        Program.RunCommand("NodeMenu");
        var rce = Application.Instance.Windows.Except(shown).OfType<RCE>().Single();
        Assert.True(rce.Visible);

        // Replaces the input just before closing, so the editor's question before closing reads
        // this No.
        Console.SetIn(new StringReader("No\n"));
        Assert.True(rce.ActiveCommands.Execute("editor.closeEditor").Wait(TimeSpan.FromSeconds(60)));

        // Answering No closes the editor, so its window is no longer visible.
        Assert.False(rce.Visible);
      }
      finally
      {
        Console.SetIn(stdin);
      }
    }
  }
}
