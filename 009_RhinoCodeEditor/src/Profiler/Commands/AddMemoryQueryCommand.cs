/*
 * Defines a profiler command titled for adding a memory-usage query; running it has no effect.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.addCodeMemoryQuery")]
    internal class AddMemoryQueryCommand : ProfilerCommand
    {
        public AddMemoryQueryCommand()
            : base()
        {
            Title = Localization.LocalizeString("Add Memory Query", 338);
            Description = Localization.LocalizeString("Add profiler query to measure memory usage", 339);
        }

        public override void ExecuteWith(RCP rcp)
        {
        }

        public override void UpdateState(RCP rcp)
        {
            // Replaces the inherited check, so the command stays disabled whatever state the
            // active script is in.
            Enabled = false;
        }
    }
}
