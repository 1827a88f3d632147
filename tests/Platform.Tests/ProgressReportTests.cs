/*
 * Checks how language-load and package-restore progress turn into text: the message built for each
 * language, what the command-line responder writes, and what the restore reporter writes to the
 * console. CommandLine captures console output by swapping Console.Out for the length of an
 * action. The static RhinoCode.ReportProgressToConsole flag is switched on for one test only and
 * switched off again afterwards.
 */
using System;
using System.IO;
using EtoHeadless;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Rhino3D.Languages;
using Xunit;

namespace Platform.Tests
{
  /// <summary>
  /// xUnit runs the tests of one collection one at a time, which matters here because Console.Out
  /// is shared by the whole process.
  /// </summary>
  [Collection("command line")]
  public class ProgressReportTests
  {
    public ProgressReportTests()
    {
      // xUnit makes a new instance for each test, so this runs before every test and before any
      // reporter is created.
      HeadlessPlatform.Initialize();
    }

    /// <summary>
    /// The finally restores the previous writer even when the action throws, so a failing call
    /// cannot leave later output going into this buffer.
    /// </summary>
    static string CommandLine(Action action)
    {
      var stdout = Console.Out;
      var commandLine = new StringWriter();
      Console.SetOut(commandLine);
      try { action(); }
      finally { Console.SetOut(stdout); }
      return commandLine.ToString();
    }

    // Loading messages name the platform's own languages; others keep their spec; a completed load says nothing.
    [Theory]
    [InlineData("teltera.pythonnet.python", "3.9", false, "Loading Python 3")]
    [InlineData("teltera.ironpython.python", "2.7", false, "Loading IronPython 2")]
    [InlineData("teltera.roslyn.csharp", "9.0", false, "Loading CSharp 9")]
    [InlineData("teltera.rhinocode.gitDotFile", "1.0", false, "Loading Git")]
    [InlineData("other.lang.python", "3.9", false, "Loading other.lang.python")]
    [InlineData("teltera.roslyn.csharp", "9.0", true, "")]
    public void LoadMessageNamesTheLanguage(string taxon, string version, bool complete, string expected)
    {
      var spec = new LanguageSpec(taxon, version);
      var report = new LanguageLoadProgressReport(spec, complete ? LanguageLoadPhase.Complete : LanguageLoadPhase.Load, 0.5f, null);

      var message = RhinoProgressBarLanguageLoadReporter.GetLoadReportMessage(report);

      // StartsWith lets the message carry more text after the language name, such as a percentage.
      Assert.StartsWith(expected, message);
    }

    // Loading to the command line: the early phases are written with their percentage, the later ones are not.
    [Fact]
    public void CommandLineResponderWritesEarlyPhases()
    {
      var responder = new RhinoWriteStatusResponder();
      var spec = new LanguageSpec("teltera.roslyn.csharp", "9.0");

      var written = CommandLine(() =>
      {
        // The 0.42f fraction is written as "(42%)".
        responder.LoadProgressChanged(new LanguageLoadProgressReport(spec, LanguageLoadPhase.Load, 0.42f, null));
        responder.LoadProgressChanged(new LanguageLoadProgressReport(spec, LanguageLoadPhase.Init, 0.9f, null));
      });

      Assert.Contains("Loading CSharp 9 (42%)", written);
      // Only the percentage is checked, so the Init phase may still write the language name
      // without failing the test.
      Assert.DoesNotContain("90%", written);
    }

    // Package restore reported to the console: each message is written; a step without a message is silent.
    [Fact]
    public void RestoreToConsoleWritesMessages()
    {
      // The flag is static, so the finally below switches it back off for tests that expect no
      // console writes.
      RhinoCode.ReportProgressToConsole = true;
      try
      {
        var reporter = new RhinoProgressBarRestoreReporter();
        var written = CommandLine(() =>
        {
          reporter.Report(new ProgressReport(0.1f, "Installing numpy"));
          reporter.Report(new ProgressReport(0.2f, ""));
        });

        // Splitting on both '\n' and '\r' with RemoveEmptyEntries makes the check independent of
        // line endings. The single-element result shows that the empty-message step wrote no text;
        // a bare blank line would be removed by the split.
        Assert.Equal(new[] { "Installing numpy" }, written.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
      }
      finally
      {
        RhinoCode.ReportProgressToConsole = false;
      }
    }
  }
}
