/*
 * Toggle command whose highlighted state shows whether the active code's tray is merging profiler
 * runs; UpdateState reads that state from the tray's run-range filter.
 */
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Execution.Profiling.Measures;
using Eto.Forms;
using RhinoCodeEditor.Profiler.Controls;

namespace RhinoCodeEditor.Profiler.Commands;

/// <summary>
/// Profiler command that toggles the merged results.
/// </summary>
[CommandId("rhinocode.profiler.toggleMergeRuns")]
class ToggleMergeRunsCommand : ProfilerCommand
{
    public bool IsMerging
    {
        get => Highlighted;
        set => Highlighted = value;
    }

    public ToggleMergeRunsCommand()
    {
        Title = Rhino.UI.Localization.LocalizeString("Toggle Merged Results", 332);
        Description = Rhino.UI.Localization.LocalizeString("Toggle merging profiler results", 333);
    }

    public override void ExecuteWith(RCP rcp)
    {
        // Passing the inverse of the current state makes each execution flip merging on or off.
        rcp.ActiveCode?.Tray.ToggleMergeResults(!IsMerging);
    }

    public override void UpdateState(RCP rcp)
    {
        base.UpdateState(rcp);

        if (rcp.ActiveCode is { } code)
        {
            IProfiler profiler = code.Profiler;
            QueryTray tray = code.Tray;

            int runs = profiler.Results.GetRunCount();

            Enabled &= runs > 1;

            if (Enabled)
            {
                // Merging counts as on only when the filter spans the first run through the last;
                // with runs = 3 the range must equal RunRange(First, (RunId)3), and no filter
                // means off.
                IsMerging = tray.Filters.Get<RunRangeFilter>() is { } filter 
                    ? filter.Range.Equals(new RunRange(RunId.First, (RunId)runs))
                    : false;
            }
            else
            {
                // A disabled command is never shown as merging.
                IsMerging = false;
            }
        }
    }
}
