using System;
using System.Diagnostics;
using System.IO;
using Rhino.Commands;
using Xunit;

namespace Host.Tests
{
  public class LakeHouseAreaTakeOffTests
  {
    static LakeHouseAreaTakeOffTests()
    {
      // The call itself does nothing, but it makes sure StartProgram's static constructor has run,
      // so the program starts once for the whole test run.
      StartProgram.Once();
    }

    // Points the application-data folder at a temp folder whose host scripts folder holds
    // python.exe as the given shell script, types the command and returns the command line.
    static string Run(string pythonExe, out Result result)
    {
      // A new GUID-named folder for each run keeps one test's script from being seen by another.
      var appData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      var scripts = Path.Combine(appData, "TelteRa", "Rhinoceros", "8.0", "scripts");
      Directory.CreateDirectory(scripts);
      var python = Path.Combine(scripts, "python.exe");
      File.WriteAllText(python, pythonExe);
      // Without the execute bit the script could not be run as python.exe. WaitForExit makes sure
      // the bit is set before the command starts.
      Process.Start("chmod", "+x \"" + python + "\"").WaitForExit();
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);

      var commandLine = new StringWriter();
      var stdout = Console.Out;
      Console.SetOut(commandLine);
      try
      {
        result = Program.RunCommand("LakeHouseAreaTakeOff");
      }
      finally
      {
        Console.SetOut(stdout);
        Directory.Delete(appData, true);
      }
      return commandLine.ToString();
    }

    [Fact]
    public void TheScriptsAreaTakeOffReachesTheCommandLine()
    {
      // exec hands every argument to python3, so the real interpreter runs the script.
      var output = Run("#!/bin/sh\nexec python3 \"$@\"\n", out var result);

      Assert.Equal(Result.Success, result);
      Assert.Contains("Lake house area take-off", output);
      Assert.Matches(@"Total\s+133\.00", output);
    }

    [Fact]
    public void StderrComesBackPrefixedErrorAndTheResultIsStillSuccess()
    {
      // This line goes to stderr before python3 starts; the assertions expect it on the command
      // line as "Error: …".
      var output = Run("#!/bin/sh\necho 'plan units assumed metres' >&2\nexec python3 \"$@\"\n", out var result);

      Assert.Equal(Result.Success, result);
      Assert.Contains("Error: plan units assumed metres", output);
      Assert.Matches(@"Total\s+133\.00", output);
    }
  }
}
