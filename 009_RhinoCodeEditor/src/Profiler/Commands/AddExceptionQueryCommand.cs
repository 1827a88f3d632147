/*
 * Defines a profiler command titled for adding an exception-location query; running it has no
 * effect.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.addCodeExceptionQuery")]
    internal class AddExceptionQueryCommand : ProfilerCommand
    {
        public AddExceptionQueryCommand()
            : base()
        {
            Title = Localization.LocalizeString("Add Exception Query", 336);
            Description = Localization.LocalizeString("Add profiler query to detect where exceptions happen", 337);
        }

        public override void ExecuteWith(RCP rcp)
        {
        }

        public override void UpdateState(RCP rcp)
        {
            // Overrides the inherited profiler and execution check, so the command stays disabled
            // even when a profiled script is idle.
            Enabled = false;
        }
    }
}
