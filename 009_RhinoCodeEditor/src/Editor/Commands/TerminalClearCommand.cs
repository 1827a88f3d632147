/*
 * Clears the editor's terminal output; it re-evaluates when the current state or the active code
 * changes.
 */
using System.Threading.Tasks;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.clearTerminal")]
internal sealed class TerminalClearCommand : WithCodeCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.ActiveCodeChange;

    public TerminalClearCommand()
    {
        Title = Localization.LocalizeString("Clear Terminal", 136);
        Description = Localization.LocalizeString("Clears terminal contents", 137);
    }

    public override Task ExecuteWith(RCE rce)
    {
        // Resets through the console object, not the active code.
        rce.Console.ResetTerminal();
        return Task.CompletedTask;
    }
}
