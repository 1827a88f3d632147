/*
 * Defines a profiler command titled for exporting results; running it has no effect.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [DeactivatedCommand]
    [CommandId("rhinocode.profiler.exportResults")]
    internal class ExportResultsCommand : ProfilerCommand
    {
        public ExportResultsCommand()
            : base()
        {
            Title = Localization.LocalizeString("Export Results", 350);
            Description = Localization.LocalizeString("Export profiler results", 351);
        }

        public override void ExecuteWith(RCP rcp)
        {
        }

        public override void UpdateState(RCP rcp)
        {
            // Overrides the inherited profiler and execution check, so the command stays disabled
            // for any script.
            Enabled = false;
        }
    }
}
