/*
 * Turns restore progress reports into a progress bar on the script attribute, unless reports go to
 * the console, where the base reporter handles them.
 */
using Rhino.Runtime.Code;

namespace RhinoCodePlatform.Rhino3D.GH;

sealed class ScriptRestoreProgressReporter : Registrar.RhinoRestoreProgressReporter
{
  /// <summary>
  /// Each report moves progress from 0.3 in steps of 0.05, up to at most 0.99: 0.3, 0.35, 0.4 and
  /// so on, capped after about fourteen reports.
  /// </summary>
  const Single START = 0.3f;
  const Single INC = 0.05f;
  const Single END = 0.99f;

  readonly IScriptAttribute _scriptAttr;
  readonly bool _hasOverrideMessage;
  readonly string _overrideMessage;
  Single _progress;

  public ScriptRestoreProgressReporter(IScriptAttribute scriptAttr) :
    base()
  {
    _scriptAttr = scriptAttr;
  }

  public ScriptRestoreProgressReporter(IScriptAttribute scriptAttr, string overrideMessage) :
    this(scriptAttr)
  {
    _overrideMessage = overrideMessage;
    _hasOverrideMessage = !string.IsNullOrWhiteSpace(_overrideMessage);
  }

  public override void Report(ProgressReport report)
  {
    if (Registrar.SendReportsToConsole)
    {
      base.Report(report);
      return;
    }

    if (report.IsComplete)
    {
      // Completion resets progress to zero with an empty message, so the next restore starts again
      // at START.
      _progress = 0;
      _scriptAttr.ShowProgress(_progress, string.Empty);
    }
    else
    {
      _progress = NextProgress(_progress);
      _scriptAttr.ShowProgress(_progress, _hasOverrideMessage ? _overrideMessage : report.Message);
    }
  }

  static Single NextProgress(Single progress)
  {
    if (progress < START)
      progress = START;
    else
      progress += INC;

    if (progress > END)
      progress = END;

    return progress;
  }
}
