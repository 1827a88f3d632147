/*
 * Command that moves the active code's query tray to the next run's results, enabled only when the
 * profiler has two or more runs.
 */
using RhinoCodeEditor.Attributes;
using Eto.Forms;

namespace RhinoCodeEditor.Profiler.Commands;

/// <summary>
/// Profiler command that shows the next profiler results.
/// </summary>
[CommandId("rhinocode.profiler.showNextRun")]
class ShowNextRunsCommand : ProfilerCommand
{
    public ShowNextRunsCommand()
    {
        Title = Rhino.UI.Localization.LocalizeString("Show Next Run Results", 328);
        Description = Rhino.UI.Localization.LocalizeString("Show results of next profiler run", 329);
    }

    public override void ExecuteWith(RCP rcp)
    {
        rcp.ActiveCode?.Tray.ShowNextResults();
    }

    public override void UpdateState(RCP rcp)
    {
        base.UpdateState(rcp);

        if (rcp.ActiveCode is { } code)
        {
            // Stepping between runs needs at least two; with a run count of 1 the test is false
            // and the command is disabled.
            Enabled &= code.Profiler.Results.GetRunCount() > 1;
        }
    }
}
