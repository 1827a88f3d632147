using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// Lists commands whose titles contain the typed text; running one closes the prompt.
/// </summary>
internal class EditorCommandPrompt<TCommand> : Prompt
    where TCommand : BaseCommand
{
    /// <summary>
    /// Lists every command of the editor of type TCommand.
    /// </summary>
    public EditorCommandPrompt(RCE rce)
        : this(rce, rce.ActiveCommands.OfType<TCommand>().ToArray())
    {
    }

    public EditorCommandPrompt(RCE rce, IEnumerable<TCommand> commands)
        : base(rce)
    {
        _commands = commands.ToArray();
        OnInputChanged(string.Empty);
    }

    public void Show(string filter)
    {
        m_input.Text = filter;
        OnInputChanged(filter);
        Show();
    }

    protected override void OnInputChanged(string text)
    {
        SetItems(_commands
            .Where(c => string.IsNullOrEmpty(text) || c.Title.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            .Select(c => new CommandPromptItem(c)));
    }

    private readonly TCommand[] _commands;
}
