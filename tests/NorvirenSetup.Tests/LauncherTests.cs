/*
 * Runs the built setup launcher as a separate mono process with its own home and temp folders. It
 * then checks the log, the standard output and what the launcher leaves in the temp folder. Launch
 * polls the log file until it reports that setup ended or a minute passes, kills the process if it
 * is still running, and returns the log, the output and the temp path. Each test instance gets a
 * fresh root folder under the system temp path, which Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class LauncherTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public void SilentRunUnpacksRunsCleanerThenSetupLogsAndCleansUp()
    {
        var (log, output, tmp) = Launch("--silent");
        var at = 0;
        // The next search starts just past the previous match, so the loop checks order as well as
        // presence. This is why "Setup started" must be found twice.
        foreach (var line in new[] { "Setup started", "Extracting to ", "Extracted", "Cleaner started", "Cleaner exited with code 3", "Setup started", "Setup terminated with code 4", "Setup ended" })
            Assert.True((at = log.IndexOf(line, at, StringComparison.Ordinal) + 1) > 0, line + " missing in " + log);
        Assert.Contains("setup args: [--silent]", output);
        Assert.Contains("setup cwd: " + Path.Combine(tmp, "Norviren.net"), output);
        Assert.False(Directory.Exists(Path.Combine(tmp, "Norviren.net")));
    }

    [Theory]
    [InlineData("--SILENT")]
    [InlineData("x --silent")]
    public void OnlyAnExactSilentFirstArgumentIsSilent(string args)
    {
        // Only an exact, lower-case --silent as the first argument is forwarded. In any other
        // case, setup receives no arguments.
        Assert.Contains("setup args: []", Launch(args).output);
    }

    // Runs the launcher with its own home and temp folders (a stale setup program left in the temp
    // folder must be overwritten), until the log says the setup ended.
    (string log, string output, string tmp) Launch(string args)
    {
        var home = Directory.CreateDirectory(Path.Combine(root, "home")).FullName;
        var tmp = Directory.CreateDirectory(Path.Combine(root, "tmp")).FullName;
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(tmp, "Norviren.net")).FullName, "NorvirenSetup.exe"), "stale");
        var psi = new ProcessStartInfo("mono", $"\"{new Uri(typeof(NorvirenSetup.frmMain).Assembly.CodeBase).LocalPath}\" {args}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        psi.EnvironmentVariables["HOME"] = home;
        psi.EnvironmentVariables["TMPDIR"] = tmp;
        // MONO_IOMAP=all makes mono tolerate differences in path case and separators.
        psi.EnvironmentVariables["MONO_IOMAP"] = "all";
        var logPath = Path.Combine(home, "Norviren.net", "Log.txt");
        var log = "";
        using (var p = Process.Start(psi))
        {
            var output = p.StandardOutput.ReadToEndAsync();
            for (var deadline = DateTime.Now.AddSeconds(60); !log.Contains("Setup ended") && DateTime.Now < deadline; Thread.Sleep(100))
            {
                // The log may be unreadable while the launcher is writing it. An IOException just
                // leaves the last text in place until the next poll.
                try { log = File.Exists(logPath) ? File.ReadAllText(logPath) : ""; } catch (IOException) { }
            }
            if (!p.HasExited)
                p.Kill();
            p.WaitForExit(5000);
            Assert.True(output.Wait(5000));
            return (log, output.Result, tmp);
        }
    }
}
