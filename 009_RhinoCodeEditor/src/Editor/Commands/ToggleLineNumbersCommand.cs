/*
 * Toggles line numbers for the active script's language and keeps the command's Highlighted flag
 * in step with that option. ExecuteWith negates the current setting and passes it to
 * ToggleLineNumbers. SetHighlighted rereads the option after both state and options updates, so
 * the flag follows either a tab switch or an option change.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using static RhinoCodeEditor.Editor.StateScope;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.toggleLineNumbers", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class ToggleLineNumbersCommand : WithCodeCommand
{
    public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.EditingOptions;

    public override StateScope StateScope { get; protected set; } = CurrentStateChange |
        ActiveCodeChange |
        PreviewChanged;

    public ToggleLineNumbersCommand()
    {
        Title = LocalizeString("Toggle Line Numbers", 333);
        Description = LocalizeString("Show or hide line numbers in script editor", 335);
    }

    public override Task ExecuteWith(RCE rce)
    {
        // With no active code, the command changes nothing and still completes.
        Code? codeCtx = rce.ActiveState.ActiveCode?.Code;

        if (codeCtx is not null)
        {
            Rhino.Runtime.Code.Editing.EditorOptions editorOptions = rce
                .ActiveOptions
                .GetEditorOptions(codeCtx.Language.Id);

            // true becomes false, false becomes true, and an unset value becomes false.
            rce.ActiveOptions.ToggleLineNumbers(!editorOptions.LineNumbers ?? false);
        }

        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        SetHighlighted(rce);
    }

    public override void UpdateOptions(RCE rce)
    {
        base.UpdateOptions(rce);

        SetHighlighted(rce);
    }

    private void SetHighlighted(RCE rce)
    {
        Code? codeCtx = rce.ActiveState.ActiveCode?.Code;

        if (codeCtx is not null)
        {
            Rhino.Runtime.Code.Editing.EditorOptions editorOptions = rce
                .ActiveOptions
                .GetEditorOptions(codeCtx.Language.Id);

            // An unset option reads as on, which matches the false that toggling it sends.
            Highlighted = editorOptions.LineNumbers ?? true;
        }
    }
}
