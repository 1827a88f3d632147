/*
 * Command that moves the active code's query tray back to the previous run's results, enabled only
 * when the profiler holds two or more runs.
 */
using RhinoCodeEditor.Attributes;
using Eto.Forms;

namespace RhinoCodeEditor.Profiler.Commands;

/// <summary>
/// Profiler command that shows the previous profiler results.
/// </summary>
[CommandId("rhinocode.profiler.showPrevRun")]
class ShowPreviousRunsCommand : ProfilerCommand
{
    public ShowPreviousRunsCommand()
    {
        Title = Rhino.UI.Localization.LocalizeString("Show Previous Run Results", 330);
        Description = Rhino.UI.Localization.LocalizeString("Show results of previous profiler run", 331);
    }

    public override void ExecuteWith(RCP rcp)
    {
        rcp.ActiveCode?.Tray.ShowPreviousResults();
    }

    public override void UpdateState(RCP rcp)
    {
        base.UpdateState(rcp);

        if (rcp.ActiveCode is { } code)
        {
            // The &= keeps a disable from the base; a single recorded run leaves nothing earlier
            // to show.
            Enabled &= code.Profiler.Results.GetRunCount() > 1;
        }
    }
}
