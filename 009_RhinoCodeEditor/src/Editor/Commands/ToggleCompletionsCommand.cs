/*
 * Flips auto-completion for the language of the active edit context: it reads that language's
 * editor options and passes the negated Completion setting to ToggleCompletion.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.toggleCompletions", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class ToggleCompletionsCommand : WithCodeCommand
{
    public ToggleCompletionsCommand()
    {
        Title = LocalizeString("Toggle Completions", 182);
        Description = LocalizeString("Enable or disable language auto-completion", 183);
    }

    public override Task ExecuteWith(RCE rce)
    {
        LanguageIdentity id = rce.Codes.Editors.ActiveEditContext.Code.Language.Id;
        Rhino.Runtime.Code.Editing.EditorOptions editorOptions = rce.ActiveOptions.GetEditorOptions(id);
        // The lifted ! keeps null as null, so true sends false, false sends true, and an unset
        // value sends false.
        rce.ActiveOptions.ToggleCompletion(!editorOptions.Completion ?? false);

        return Task.CompletedTask;
    }
}
