using Eto.Forms;
using Grasshopper;
using Rhino.Runtime.Code;
using Rhino.UI;

namespace RhinoCodePlatform.Rhino3D
{
  /// <summary>
  /// Shows a status bar progress meter for package restore only if the restore outlasts a short
  /// delay, so quick restores show no meter.
  /// </summary>
  public sealed class Rhino3DRestoreProgressReporter : Registrar.RhinoRestoreProgressReporter
  {
    /// <summary>
    /// Initial progress offset. 
    /// </summary>
    const int START = 50;

    readonly UITimer _timer;
    bool _completed = false;
    int _offset = START;

    public Rhino3DRestoreProgressReporter(double waitMiliSecondsBeforeStart = 200)
    {
      // we only use UI progress bar if reports are not redirected to the console
      // reports are generally send to the console as well if restore is triggered
      // with code running command.
      if (!Registrar.SendReportsToConsole)
      {
        // UITimer's Interval is in seconds, so the default 200 ms becomes 0.2.
        double seconds = waitMiliSecondsBeforeStart / 1000d;

        // if instantiated with 0, no progress bar is shown
        if(seconds == 0)
          return;

        _timer = new UITimer(
          (_1, _2) =>
          {
            // Stopped on first tick so it fires once.
            _timer.Stop();

            // if already completed, return
            if (_completed)
              return;

            // start showing the progress bar
            StatusBar.ShowProgressMeter(0, 100, Rhino.UI.Localization.LocalizeString("Restoring Script Packages", 31), true, false);
            // Runs one UI iteration so the meter draws while the restore keeps the UI thread busy.
            Application.Instance.RunIteration();
          })
        { Interval = seconds };

        _timer.Start();
      }
    }

    public override void Report(ProgressReport report)
    {
      // we don't care about UI for commands running in the console
      if (Registrar.SendReportsToConsole)
      {
        // Console reports go to the base reporter, and the status bar is never touched.
        base.Report(report);
        return;
      }

      if (report.IsComplete)
      {
        _completed = true;
        StatusBar.HideProgressMeter();
      }
      else
      {
        StatusBar.UpdateProgressMeter(report.Message, _offset, true);
        Application.Instance.RunIteration();
        _offset++;
      }
    }
  }
}
