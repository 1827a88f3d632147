/*
 * Checks the Windows-layer colour dialog and the settings-write error service while their prompts
 * go to the host command line. OnCommandLine swaps Console.In and Console.Out, runs the action,
 * and restores both in finally even if the action throws.
 */
using System;
using System.Drawing;
using System.IO;
using RhinoWindows.CommonDialog;
using RhinoWindows.Runtime;
using Xunit;

namespace WindowsLayer.Tests
{
  public class WindowsLayerTests
  {
    // Runs the action with the host's command line reading the given input, and returns what it wrote.
    static string OnCommandLine(string input, Action action)
    {
      var oldIn = Console.In;
      var oldOut = Console.Out;
      var output = new StringWriter();
      try
      {
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        action();
      }
      finally
      {
        Console.SetIn(oldIn);
        Console.SetOut(oldOut);
      }
      return output.ToString();
    }

    [Fact]
    public void ColorDialogRoundTripsTheColourThenTheHookReplacesIt()
    {
      var dialog = new ColorDialog { Color = Color.FromArgb(255, 1, 2, 3) };
      bool ok = false;
      // The answer 10,20,30 sets an opaque colour. A later Cancel returns false and keeps that
      // colour.
      OnCommandLine("10,20,30\n", () => ok = dialog.ShowDialog());
      Assert.True(ok);
      Assert.Equal(Color.FromArgb(255, 10, 20, 30), dialog.Color);

      OnCommandLine("Cancel\n", () => ok = dialog.ShowDialog());
      Assert.False(ok);
      Assert.Equal(Color.FromArgb(255, 10, 20, 30), dialog.Color);

      // Once SetDialogFuction installs a hook, ShowDialog calls it instead of reading the command
      // line, so no input is given.
      ColorDialog.SetDialogFuction((ref ColorDialog d, object parent) => { d.Color = Color.Red; return true; });
      Assert.True(dialog.ShowDialog());
      Assert.Equal(Color.Red, dialog.Color);
    }

    // The dialog needs 10 failures, then no success or failures at least 20% of the successes.
    [Theory]
    [InlineData(9, 0, false)]
    [InlineData(10, 0, true)]
    [InlineData(10, 50, true)]
    [InlineData(10, 51, false)]
    public void SettingsWriteErrorsShowTheDialogPastTheThreshold(int failures, int successes, bool shown)
    {
      var service = new WinSettingsWriteErrorService();
      var file = Guid.NewGuid() + ".xml";
      // A success before any failure leaves no record.
      service.LogSuccess(file);
      service.GeErrorInfo(file, out int s0, out int f0);
      Assert.Equal((0, 0), (s0, f0));

      var output = OnCommandLine("", () =>
      {
        // One failure comes before the successes and failures - 1 more after them. For example, 10
        // failures against 50 successes is exactly 20% and shows the dialog, while 10 against 51
        // does not.
        service.LogFailure(file, new IOException("disk full"));
        for (int i = 0; i < successes; i++)
          service.LogSuccess(file);
        for (int i = 1; i < failures; i++)
          service.LogFailure(file, new IOException("disk full"));
      });
      service.GeErrorInfo(file, out int s, out int f);
      // The recorded counts match exactly what was logged once the first failure created a record.
      Assert.Equal((successes, failures), (s, f));
      Assert.Equal(shown, output.Contains("Settings write error"));

      if (!shown)
        return;
      // Shown at most once per file.
      var again = OnCommandLine("", () => service.LogFailure(file, null));
      Assert.DoesNotContain("Settings write error", again);
    }
  }
}
