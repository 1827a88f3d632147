/*
 * Writes language loading and status progress as text lines on the Rhino command prompt, not as a
 * meter; for example, a load report at 0.25 prints "(25%)".
 */
using Rhino.Runtime.Code.Languages;
using Rhino.UI;

using System;

namespace RhinoCodePlatform.Rhino3D.Languages;

public sealed class RhinoWriteStatusResponder : LanguageQueryResponder
{
  static readonly string? s_message = Localization.LocalizeString("Initializing Scripting Languages", 9);

  public override void LoadProgressChanged(LanguageLoadProgressReport report)
  {
    // Reports whose phase value is 2 or higher are not printed.
    if ((int)report.Phase >= 2)
    {
      return;
    }

    var progress = Convert.ToInt32(report.Value * 100.0f);
    var message = RhinoProgressBarLanguageLoadReporter.GetLoadReportMessage(report);
    Rhino.RhinoApp.WriteLine($"{message} ({progress}%)");
  }

  public override void StatusChanged(ILanguage language, Rhino.Runtime.Code.ProgressChangedEventArgs args)
  {
    var message = language.Status.Progress.Message;
    var progress = Convert.ToInt32(language.Status.Progress.Value * 100.0f);
    Rhino.RhinoApp.WriteLine($"{s_message} ({progress}%): {message}");
  }
}
