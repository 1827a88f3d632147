/*
 * Toggles snippet suggestions in autocompletion for the active script's language and keeps
 * Highlighted matched to that option. ExecuteWith reads CompleteOptions.Snippets, negates it and
 * passes the result to ToggleSnippetsComplete. SetHighlighted rereads the option after every state
 * or options update, so a tab switch or a settings change refreshes the flag.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using static RhinoCodeEditor.Editor.StateScope;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.toggleSnippetsComplete", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class ToggleSnippetsCompleteCommand : WithCodeCommand
{
    public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.EditingOptions;

    public override StateScope StateScope { get; protected set; } = CurrentStateChange |
        ActiveCodeChange |
        PreviewChanged;

    public ToggleSnippetsCompleteCommand()
    {
        Title = LocalizeString("Toggle Snippets in Autocomplete", 720);
        Description = LocalizeString("Enable or disable suggesting snippets during autocompletion", 721);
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
            bool? value = editorOptions.CompleteOptions.Snippets is null
                ? null
                : !editorOptions.CompleteOptions.Snippets;

            rce.ActiveOptions.ToggleSnippetsComplete(value ?? false);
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
            Highlighted = editorOptions.CompleteOptions.Snippets ?? default;
        }
    }
}
