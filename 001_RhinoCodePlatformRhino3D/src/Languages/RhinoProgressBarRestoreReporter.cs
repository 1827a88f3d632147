/*
 * Reports package restore progress either as lines on the Rhino command prompt or on the status
 * bar, chosen once from RhinoCode.ReportProgressToConsole. For the status bar, a one-shot timer
 * delays showing the meter, so a restore that completes before it fires never shows it.
 */
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.UI;


namespace RhinoCodePlatform.Rhino3D.Languages;

public sealed class RhinoProgressBarRestoreReporter : ContextProgressReporter
{
  /// <summary>
  /// The meter position starts at 50 and rises by one per non-complete report, so the third such
  /// report shows 52.
  /// </summary>
  const int START = 50;

  readonly bool _writeToRhinoPrompt;
  readonly UITimer _timer;
  int _offset = START;
  bool _completed;

  public RhinoProgressBarRestoreReporter(double waitMiliSecondsBeforeStart = 200.0)
  {
    _writeToRhinoPrompt = RhinoCode.ReportProgressToConsole;
    if (_writeToRhinoPrompt)
    {
      return;
    }

    // The default 200 ms becomes an interval of 0.2 seconds; a zero wait creates no timer, and the
    // meter is not opened here.
    var intervalSeconds = waitMiliSecondsBeforeStart / 1000.0;
    if (intervalSeconds == 0)
    {
      return;
    }

    _timer = new UITimer((_1, _2) =>
    {
      _timer.Stop();
      if (_completed) return;
      StatusBar.ShowProgressMeter(
        0,
        100,
        Localization.LocalizeString("Restoring Script Packages", 31),
        true,
        false);
      Application.Instance.RunIteration();
    });

    _timer.Interval = intervalSeconds;
    _timer.Start();
  }

  public override void Report(ProgressReport report)
  {
    if (IsSilent(report))
    {
      return;
    }

    if (_writeToRhinoPrompt)
    {
      Rhino.RhinoApp.WriteLine(report.Message);
      return;
    }
    // Updates run on the UI thread, where _completed is also set for the timer callback to check.
    Application.Instance.Invoke(() =>
    {
      if (report.IsComplete)
      {
        _completed = true;
        StatusBar.HideProgressMeter();
      }
      else
      {
        StatusBar.UpdateProgressMeter(
          report.Message,
          _offset,
          true);
        Application.Instance.RunIteration();
        _offset++;
      }
    });
  }
}
