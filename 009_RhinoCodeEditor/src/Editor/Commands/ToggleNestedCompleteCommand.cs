/*
 * Toggles autocompletion during function signature help for the active script's language and keeps
 * Highlighted matched to that option. ExecuteWith reads CompleteOptions.Nested, negates it and
 * passes the result to ToggleNestedComplete. SetHighlighted rereads the option after every state
 * or options update, so a tab switch or a settings change refreshes the flag.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using static RhinoCodeEditor.Editor.StateScope;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.toggleNestedComplete", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class ToggleNestedCompleteCommand : WithCodeCommand
{
    public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.EditingOptions;

    public override StateScope StateScope { get; protected set; } = CurrentStateChange |
        ActiveCodeChange |
        PreviewChanged;

    public ToggleNestedCompleteCommand()
    {
        Title = LocalizeString("Toggle Autocomplete in Function Help", 364);
        Description = LocalizeString("Enable or disable autocompletion during function signature completion", 387);
    }

    public override Task ExecuteWith(RCE rce)
    {
        // With no active code, the options are left untouched.
        Code? codeCtx = rce.ActiveState.ActiveCode?.Code;

        if (codeCtx is not null)
        {
            Rhino.Runtime.Code.Editing.EditorOptions editorOptions = rce
                .ActiveOptions
                .GetEditorOptions(codeCtx.Language.Id);

            // Null stays null here and becomes false below, so true sends false, false sends true,
            // and an unset value sends false.
            bool? value = editorOptions.CompleteOptions.Nested is null
                ? null
                : !editorOptions.CompleteOptions.Nested;

            rce.ActiveOptions.ToggleNestedComplete(value ?? false);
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

            // default is false for bool, so an unset option shows as not highlighted.
            Highlighted = editorOptions.CompleteOptions.Nested ?? default;
        }
    }
}
