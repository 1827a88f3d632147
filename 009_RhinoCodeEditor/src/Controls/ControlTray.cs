using Eto.Forms;
using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A control board with the labels the debugger and profiler trays show: a count of items and
/// the execution context on view.
/// </summary>
internal partial class ControlTray : ControlBoard
{
    /// <summary>
    /// Shows a count with the singular or plural noun ("1 Query", "3 Queries").
    /// </summary>
    public class TrayCountingLabel : ControlBoardLabel
    {
        private readonly string _singular;
        private readonly string _plural;

        public TrayCountingLabel(string singular, string plural, Eto.Drawing.Image icon = null)
        {
            _singular = singular;
            _plural = plural;
            SetCount(0);
        }

        public int Count { get; private set; }

        public void SetCount(int count)
        {
            Count = count;
            Text = $"{count} {(count == 1 ? _singular : _plural)}";
        }
    }

    /// <summary>
    /// Shows which execution context the tray's results are from: one context, all of them, or none.
    /// </summary>
    public class TrayContextLabel : ControlBoardLabel
    {
        public TrayContextLabel() => SetNone();

        public void SelectContext(ContextIdentity context)
        {
            if (context is null || context == ContextIdentity.Unknown || context == ContextIdentity.Empty)
                SetNone();
            else
                Text = context.Name;
        }

        public void SetAll() => Text = "All Runs";

        public void SetNone() => Text = string.Empty;
    }
}
