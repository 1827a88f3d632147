/*
 * Command that resets the profiler's results, enabled only when the profiler has recorded at least
 * one run.
 */
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Profiling;
using Eto.Forms;

namespace RhinoCodeEditor.Profiler.Commands;

/// <summary>
/// Profiler command that resets the profiler queries.
/// </summary>
[CommandId("rhinocode.profiler.resetQueries")]
class ResetQueriesCommand : ProfilerQueryCommand
{
    public ResetQueriesCommand()
    {
        Title = Rhino.UI.Localization.LocalizeString("Reset Queries", 326);
        Description = Rhino.UI.Localization.LocalizeString("Reset profiler query results", 327);
    }

    public override void ExecuteWith(IProfiler profiler) => profiler.Reset();

    public override void UpdateState(IProfiler profiler)
    {
        // This override does not call the base, and the &= only narrows Enabled, so a run count of
        // zero disables it.
        Enabled &= profiler.Results.GetRunCount() > 0;
    }
}
