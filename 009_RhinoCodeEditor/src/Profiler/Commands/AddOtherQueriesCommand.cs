/*
 * Defines a profiler command titled for adding further query kinds; running it has no effect.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.addOtherQueries")]
    internal class AddOtherQueriesCommand : ProfilerCommand
    {
        public AddOtherQueriesCommand()
            : base()
        {
            Title = Localization.LocalizeString("Add Other Queries", 340);
            Description = Localization.LocalizeString("Add other profiler queries", 341);
        }

        public override void ExecuteWith(RCP rcp)
        {
        }

        public override void UpdateState(RCP rcp)
        {
            // Overrides the inherited check, so the command is disabled for any active script.
            Enabled = false;
        }
    }
}
