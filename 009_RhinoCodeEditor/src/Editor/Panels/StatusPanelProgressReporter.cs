using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels
{
    /// <summary>
    /// Shows a task's progress on the status bar from the time it begins; reports before that are
    /// kept and shown at the start. A complete report (value 1) clears the bar. Reports may come
    /// from any thread; the bar is updated on the UI thread.
    /// </summary>
    internal sealed class StatusPanelProgressReporter : IProgress<ProgressReport>
    {
        private readonly StatusPanel _panel;
        private ProgressReport _last = new ProgressReport(0f, string.Empty);
        private bool _begun;

        public StatusPanelProgressReporter(StatusPanel panel) => _panel = panel;

        public void Begin()
        {
            _begun = true;
            Show(_last);
        }

        public void Report(ProgressReport value)
        {
            _last = value;
            if (_begun)
                Application.Instance.AsyncInvoke(() => Show(value));
        }

        private void Show(ProgressReport report)
        {
            if (report.Value >= 1f)
                _panel.Clear();
            else
                _panel.ShowProgress(ControlBoardMessageKind.Information, report.Value, report.Message);
        }
    }
}
