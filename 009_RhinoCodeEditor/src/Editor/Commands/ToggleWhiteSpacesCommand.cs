/*
 * Toggles the display of spaces and tabs for the active script's language and keeps Highlighted
 * matched to that option. ExecuteWith negates the current setting and passes it to
 * ToggleWhiteSpaces. SetHighlighted rereads the option after both state and options updates, so
 * the flag follows either a tab switch or an option change.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using static RhinoCodeEditor.Editor.StateScope;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.toggleWhitespaces", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class ToggleWhiteSpacesCommand : WithCodeCommand
{
    public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.EditingOptions;

    public override StateScope StateScope { get; protected set; } = CurrentStateChange |
        ActiveCodeChange |
        PreviewChanged;

    public ToggleWhiteSpacesCommand()
    {
        Title = LocalizeString("Toggle White Spaces", 190);
        Description = LocalizeString("Show or hide spaces and tabs", 191);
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
            rce.ActiveOptions.ToggleWhiteSpaces(!editorOptions.WhiteSpaces ?? false);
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
            Highlighted = editorOptions.WhiteSpaces ?? true;
        }
    }
}
