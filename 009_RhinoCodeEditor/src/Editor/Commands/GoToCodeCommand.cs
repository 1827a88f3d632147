/*
 * Jumps the active script's editor to a line or line:column position. Called with arguments,
 * Execute wraps base.Execute in an ArgsProvider scope, and ExecuteWith reads the position from
 * Arguments and awaits Goto. Called without arguments, or with no active code, ExecuteWith prompts
 * instead and passes this object as the value selector. The prompt then calls CanSelect to
 * validate the text and Select to parse it and re-run Execute with the parsed position.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Text;
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.gotoCodeLine", Keys.Control | Keys.G, @native: false, ignoreKeys: true)]
internal sealed class GoToCodeCommand :
    WithCodeCommand,
    ICommandWithArgs<GoToCodeCommand.GoToCodeCommandArgs>,
    IPromptGetValueSelector
{
    public readonly struct GoToCodeCommandArgs
    {
        public TextPosition Position { get; }

        public GoToCodeCommandArgs(TextPosition position)
        {
            Position = position;
        }
    }
    /// <summary>
    /// The colon is substituted into both {0} slots, so the prompt's example reads as 12 or 12:20.
    /// </summary>
    public string Prompt { get; } = string
                       .Format(
                           LocalizeString(
                                "Enter line or line{0}column number e.g. (12 or 12{0}20)",
                                53),
                           ':');

    public GoToCodeCommand()
    {
        Title = LocalizeString("Go To Line:Column", 172);
        Description = LocalizeString("Go to line:column on active script", 173);
    }

    public Result CanSelect(string value)
    {
        // A trailing colon gets column 1, so "12:" becomes "12:1" and parses instead of failing;
        // Select applies the same rule so both accept the same input.
        if (value.EndsWith(':'))
            value += "1";

        return TextPosition.TryParse(value, out _)
            ? Result.Ok
            : Result.Fail(Prompt);
    }

    public void Select(string value)
    {
        if (value.EndsWith(':'))
            value += "1";

        if (TextPosition.TryParse(value, out var position))
            Execute(new GoToCodeCommandArgs(position));
    }

    GoToCodeCommandArgs? ICommandWithArgs<GoToCodeCommandArgs>.Arguments { get; set; }

    public void Execute(GoToCodeCommandArgs args)
    {
        // The using declaration disposes the provider when Execute exits, including when
        // base.Execute throws.
        using var _ = new ArgsProvider<GoToCodeCommandArgs>(
            this,
            args);

        base.Execute();
    }

    public override async Task ExecuteWith(RCE rce)
    {
        GoToCodeCommandArgs? args = ((ICommandWithArgs<GoToCodeCommandArgs>)this).Arguments;

        if (args is not null)
        {
            Code? codeCtx = rce.ActiveState.ActiveCode?.Code;

            if (codeCtx is not null)
            {
                await rce.Codes.Editors.Goto(
                    codeCtx,
                    args.Value.Position);

                // Returning here skips the prompt once the jump has been made.
                return;
            }
        }

        await rce.PromptGetValueAsync(this);
    }
}
