/*
 * Flips diagnostics for the language of the active edit context: it reads that language's editor
 * options and passes the negated Diagnostics setting to ToggleDiagnostics.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.toggleDiagnostics", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class ToggleDiagnosticsCommand : WithCodeCommand
{
    public ToggleDiagnosticsCommand()
    {
        Title = LocalizeString("Toggle Diagnostics", 184);
        Description = LocalizeString("Enable or disable language diagnostics (linting)", 185);
    }

    public override Task ExecuteWith(RCE rce)
    {
        LanguageIdentity id = rce.Codes.Editors.ActiveEditContext.Code.Language.Id;
        Rhino.Runtime.Code.Editing.EditorOptions editorOptions = rce.ActiveOptions.GetEditorOptions(id);
        // The lifted ! keeps null as null, so true sends false, false sends true, and an unset
        // value sends false.
        rce.ActiveOptions.ToggleDiagnostics(!editorOptions.Diagnostics ?? false);

        return Task.CompletedTask;
    }
}
