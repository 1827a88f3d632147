/*
 * Command that opens the language status prompt through LanguageStatusReporter, passing the editor
 * and LanguageSpec.Any as the language filter so the prompt is not limited to one language.
 */
using System.Linq;

using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands
{
    [CommandId("editor.openLanguageStatusPanel")]
    sealed class OpenLanguageStatusPanel : WithInitCommand
    {
        public OpenLanguageStatusPanel()
        {
            Title = "Open Language Status Panel".Localize();
            Description = "Open language status panel".Localize();
        }

        public override async Task ExecuteWith(RCE rce)
        {
            LanguageStatusReporter.PromptStatus(rce, LanguageSpec.Any);
        }
    }
}
