/*
 * Prompt dialog driven by a command that also supplies the value item; construction passes both to
 * the base and applies the current theme.
 */
using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Dialogs;

class EditorCommandValuePrompt<TCommand> : Prompt
    where TCommand : BaseCommand, IPromptValueItem
{
    public EditorCommandValuePrompt(RCE rce, TCommand command)
        : base(rce, command)
    {
        UpdateStyle(rce);
    }

    private void UpdateStyle(RCE rce)
    {
        UpdateTheme();
    }
}
