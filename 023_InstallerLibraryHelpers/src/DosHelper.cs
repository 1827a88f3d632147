using System.Diagnostics;
using System.Threading.Tasks;
using YamlDotNet.Core;

namespace InstallerLibrary.Helpers;

public class DosHelper
{
    /// <summary>
    /// Starts the tool and blocks until it exits; its output is not captured and its exit code is
    /// not checked.
    /// </summary>
    public static void ExecuteProcess(string commands, string arguments)
    {
        var p = new Process();
        var si = new ProcessStartInfo(commands);
        p.StartInfo = si;

        p.StartInfo.Arguments = arguments;
        p.StartInfo.CreateNoWindow = true;

        p.Start();

        p.WaitForExit();
    }

    /// <summary>
    /// Runs the tool hidden and returns its standard output followed by its standard error, one
    /// line per read line, with the final newline trimmed. An empty string is returned when the
    /// tool prints nothing.
    /// </summary>
    public static string ExecuteProcessWithOutput(string commands, string arguments)
    {
        string output = "";

        var p = new Process();
        var si = new ProcessStartInfo(commands)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            CreateNoWindow = true
        };
        p.StartInfo = si;

        p.StartInfo.Arguments = arguments;

        p.Start();

        // Error is read on its own task while output is drained, so a tool that fills the error
        // pipe does not block; error text still follows all output text in the result rather
        // than being interleaved. The streams are read at least once, so the output of a process
        // that has already exited is not lost.
        var error = Task.Run(() =>
        {
            var text = "";
            while (!p.StandardError.EndOfStream)
            {
                text += p.StandardError.ReadLine() + "\n";
            }
            return text;
        });

        do
        {
            while (!p.StandardOutput.EndOfStream)
            {
                output += p.StandardOutput.ReadLine() + "\n";
            }

            p.WaitForExit();
        } while (!p.HasExited);
        output += error.Result;

        // Drops only the trailing "\n" added after the last line; the length check keeps an empty
        // result from being sliced.
        return output.Length < 1 ? output : output[..^1];
    }
}
