/*
 * Defines a deactivated command that flips the shared default folding option and then announces
 * that the shared options changed.
 */
using Eto.Forms;

using RhinoCodeEditor.Attributes;

using Rhino.Runtime.Code.Editing;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands
{
    [DeactivatedCommand]
    [CommandId("rhinocode.editor.toggleFolding", null, Keys.None, true, true)]
    internal class ToggleFoldingCommand : WithEditorReadyCommand
    {
        public ToggleFoldingCommand()
        {
            Title = Localization.LocalizeString("Toggle Folding", 186);
            Description = Localization.LocalizeString("Enable/disable code folding", 187);
        }

        public override async Task ExecuteWith(RCE rce)
        {
            // Folding is a nullable bool, so true becomes false and false becomes true, while null
            // stays null. The with expression copies all other editor options unchanged.
            var nextFolding = RCE.DefaultOptions.EditorOptions with
            {
                Folding = RCE.DefaultOptions.EditorOptions.Folding is bool folding ? !folding : null
            };

            RCE.DefaultOptions.EditorOptions = nextFolding;

            // Runs after the assignment so anything reacting to it sees the new options.
            RCE.OnSharedOptionsChanged();
        }
    }
}
