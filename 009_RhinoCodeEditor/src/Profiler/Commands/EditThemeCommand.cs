/*
 * Defines a profiler command titled for editing graph colors; running it has no effect.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [DeactivatedCommand]
    [CommandId("rhinocode.profiler.editTheme")]
    internal class EditThemeCommand : ProfilerCommand
    {
        public EditThemeCommand()
            : base()
        {
            Title = Localization.LocalizeString("Edit Profiler Colors", 348);
            Description = Localization.LocalizeString("Edit profiler graph colors", 349);
        }

        public override void ExecuteWith(RCP rcp)
        {
        }

        public override void UpdateState(RCP rcp)
        {
            // Replaces the inherited check, so no script state enables the command.
            Enabled = false;
        }
    }
}
