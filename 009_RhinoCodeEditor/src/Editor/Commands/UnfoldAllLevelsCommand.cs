/*
 * Unfolds folded blocks in the active script by awaiting the editors' UnfoldAll on its code; with
 * no active code the command completes without doing anything.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.unfoldAllLevels", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class UnfoldAllLevelsCommand : WithCodeCommand
{
    /// <summary>
    /// Overridden with no initializer, so this override holds its type's default value.
    /// </summary>
    public override OptionsScope OptionsScope { get; protected set; }

    public UnfoldAllLevelsCommand()
    {
        Title = LocalizeString("Unfold All", 663);
        Description = LocalizeString("Unfold all folded blocks (All levels)", 664);
    }

    public override async Task ExecuteWith(RCE rce)
    {
        Code? codeCtx = rce.ActiveState.ActiveCode?.Code;

        if (codeCtx is not null)
            await rce
                .Codes
                .Editors
                .UnfoldAll(codeCtx);
    }
}
