using RhinoCodeEditor.Attributes;

using static Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Runs the active code (or an item given to RunCode) with its output in the terminal tray; a
/// bound command runs in its place, as for any editor command.
/// </summary>
[CommandId("editor.runCode")]
sealed class CodeRunCommand : WithCodeExecutableCommand
{
    public CodeRunCommand()
    {
        Title = L("Run");
        Description = L("Run active script");
    }

    public override async Task ExecuteWith(RCE rce)
    {
        if (rce.ActiveState.ActiveCode is { } state)
            await RunCode(rce, ExecuteStateCodeContext.CreateContext(rce, state));
    }

    /// <summary>
    /// Runs an item: an open code as the editor's code, any other as a code made from it.
    /// </summary>
    public static async Task RunCode(RCE rce, ICode item)
    {
        if (await GetCode(rce, item) is not { } code)
            return;

        await RunCode(rce, rce.ActiveState.FindCode(code) is { } state
            ? ExecuteStateCodeContext.CreateContext(rce, state)
            : ExecuteCodeContext.CreateContext(rce, code));
    }

    static async Task RunCode(RCE rce, ExecuteCodeContext context)
    {
        try
        {
            using (context)
            {
                if (!await context.RestoreCodeAsync(endRestore: false))
                    return;

                if (context.IsAsync)
                    await context.RunCodeAsync();
                else
                    context.RunCode();
            }
        }
        catch (Exception ex)
        {
            RhinoCode.Logger.Error($"Error running code | {ex}");
            rce.NotifyError(L("Error running script"));
        }
    }
}
