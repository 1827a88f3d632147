/*
 * Defines a find-text command marked DeactivatedCommand; when run on a ready editor it only posts
 * a work-in-progress notice.
 */
using Eto.Forms;

using RhinoCodeEditor.Attributes;

using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands
{
    [DeactivatedCommand]
    [CommandId("rhinocode.editor.find", null, Keys.None, true, true)]
    internal class FindTextCommand : WithEditorReadyCommand
    {
        public FindTextCommand()
        {
            Title = Localization.LocalizeString("Search", 166);
            Description = Localization.LocalizeString("Search for text", 167);
        }

        public override async Task ExecuteWith(RCE rce)
        {
            // The notice text is the localized title followed by a colon.
            rce.NotifyWIP($"{Title}:");
        }
    }
}
