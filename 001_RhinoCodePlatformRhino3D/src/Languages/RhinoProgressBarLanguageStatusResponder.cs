/*
 * Drives the Rhino status-bar progress meter from both language load reports and per-language
 * status changes. The meter opens on the first of either and is hidden when loading ends or a
 * language reports complete status.
 */
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.UI;

using System;

namespace RhinoCodePlatform.Rhino3D.Languages;

public sealed class RhinoProgressBarLanguageStatusResponder : ProgressStatusResponder
{
  static readonly string? s_startMessage = Localization.LocalizeString("Initializing Scripting Languages", 9);

  /// <summary>
  /// Set by EnsureProgressMeter and cleared by LoadProgressEnd, so only one meter is opened at a
  /// time.
  /// </summary>
  bool _hasProgressMeter;

  public override void LoadProgressBegin()
  {
    EnsureProgressMeter();
    Application.Instance?.RunIteration();
  }

  public override void LoadProgressChanged(LanguageLoadProgressReport report)
  {
    if (report.IsComplete)
      return;

    var progress = Convert.ToInt32(report.Value * 100.0f);
    StatusBar.UpdateProgressMeter(
      RhinoProgressBarLanguageLoadReporter.GetLoadReportMessage(report),
      progress,
      true);
    Application.Instance?.RunIteration();
  }

  public override void LoadProgressEnd()
  {
    StatusBar.HideProgressMeter();
    _hasProgressMeter = false;
    Application.Instance?.RunIteration();
  }

  public override void StatusChanged(ILanguage language, ProgressChangedEventArgs args)
  {
    // A completed status closes the meter through LoadProgressEnd, which also lets a later change
    // reopen it.
    if (language.Status.IsComplete)
    {
      LoadProgressEnd();
      return;
    }

    EnsureProgressMeter();
    // Status progress is a fraction scaled to 0 to 100; the message comes from the language
    // status, not from GetLoadReportMessage.
    var progress = Convert.ToInt32(language.Status.Progress.Value * 100.0f);
    StatusBar.UpdateProgressMeter(
      language.Status.Progress.Message,
      progress,
      true);
    Application.Instance?.RunIteration();
  }

  void EnsureProgressMeter()
  {
    if (_hasProgressMeter)
      return;

    _hasProgressMeter = true;
    StatusBar.ShowProgressMeter(
      0,
      100,
      s_startMessage,
      true,
      false);
  }
}
