/*
 * Defines a profiler command titled for adding a function-call counter query; running it has no
 * effect, and it is never enabled.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.addCodeCounterQuery")]
    internal class AddCounterQueryCommand : ProfilerCommand
    {
        public AddCounterQueryCommand()
            : base()
        {
            Title = Localization.LocalizeString("Add Counter Query", 334);
            Description = Localization.LocalizeString("Add profiler query to count function calls", 335);
        }

        public override void ExecuteWith(RCP rcp)
        {
        }

        public override void UpdateState(RCP rcp)
        {
            // Replaces the inherited check, so the active script's state never enables this
            // command.
            Enabled = false;
        }
    }
}
