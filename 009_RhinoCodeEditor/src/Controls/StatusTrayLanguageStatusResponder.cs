using Eto.Forms;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// Shows the loading of a language on a status tray: the progress while it loads, cleared once
/// it completes. Reports may come from any thread; the tray is updated on the UI thread.
/// </summary>
internal class StatusTrayLanguageStatusResponder : LanguageQueryResponder
{
    private readonly StatusTray _tray;
    private readonly LanguageSpec _spec;

    public StatusTrayLanguageStatusResponder(StatusTray tray, LanguageSpec spec)
    {
        _tray = tray;
        _spec = spec;
    }

    public override void LoadProgressChanged(LanguageLoadProgressReport report)
    {
        string message = string.IsNullOrEmpty(report.Message) ? _spec.ToString() : report.Message;
        Application.Instance.AsyncInvoke(() =>
        {
            if (report.IsComplete)
                _tray.Clear();
            else
                _tray.ShowProgress(ControlBoardMessageKind.Information, report.Value, message);
        });
    }
}
