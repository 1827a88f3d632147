/*
 * Shows scripting-language loading progress on the Rhino status bar. LoadProgressBegin opens the
 * meter once, each LoadProgressChanged updates its text and percentage, and LoadProgressEnd hides
 * it so a later Begin can open it again. Each step pumps the Eto UI loop so the bar repaints while
 * loading runs. GetLoadReportMessage builds the display text and is shared with the other
 * reporters.
 */
using Eto.Forms;

using Rhino.Runtime.Code.Languages;
using Rhino.UI;

using System;

namespace RhinoCodePlatform.Rhino3D.Languages;

public class RhinoProgressBarLanguageLoadReporter : ILanguageLoadProgressReporter
{
  static readonly string? s_startMessage = LOC.STR("Loading Scripting Languages");
  static readonly string? s_message = LOC.STR("Loading");

  /// <summary>
  /// True between Begin and End; stops repeated Begin calls from reopening the meter.
  /// </summary>
  bool _hasProgressMeter;

  public static string GetLoadReportMessage(LanguageLoadProgressReport report)
  {
    // A completed report gives an empty message.
    if (report.IsComplete)
    {
      return string.Empty;
    }

    var name = report.LanguageSpec.ToString();
    // Only specs from this developer get a friendly name; other developers, unlisted families and
    // Python versions other than 2 or 3 keep the spec's ToString text. For example, a Python spec
    // with major version 3 gives "Loading Python 3".
    if (report.LanguageSpec.Taxon.Developer == "teltera")
    {
      switch (report.LanguageSpec.Taxon.Family)
      {
        case "python":
          if (report.LanguageSpec.Version.Major == 3)
            name = "Python 3";
          if (report.LanguageSpec.Version.Major == 2)
            name = "IronPython 2";
          break;
        case "csharp":
          name = $"CSharp {report.LanguageSpec.Version.Major}";
          break;
        case "grasshopper":
          name = $"Grasshopper {report.LanguageSpec.Version.Major}";
          break;
        case "markdown":
          name = $"Markdown";
          break;
        case "text":
          name = $"Text";
          break;
        case "json":
          name = $"JSON";
          break;
        case "yaml":
          name = $"Yaml";
          break;
        case "ini":
          name = $"Ini";
          break;
        case "gitDotFile":
          name = $"Git";
          break;
      }
    }
    return $"{s_message} {name}";
  }

  #region ILanguageLoadProgressReporter

  public void LoadProgressBegin()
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
    Application.Instance?.RunIteration();
  }

  public void LoadProgressChanged(LanguageLoadProgressReport report)
  {
    if (report.IsComplete)
      return;

    // The report value is a fraction, so 0.5 becomes 50 on the meter's 0 to 100 range.
    var progress = Convert.ToInt32(report.Value * 100.0f);
    StatusBar.UpdateProgressMeter(
      GetLoadReportMessage(report),
      progress,
      true);
    Application.Instance?.RunIteration();
  }

  public void LoadProgressEnd()
  {
    StatusBar.HideProgressMeter();
    _hasProgressMeter = false;
    Application.Instance?.RunIteration();
  }

  #endregion
}
