/*
 * Converts the selected text of the active script to uppercase by awaiting TransformSelectedToCase
 * with TextCasing.Upper; with no active code it completes without doing anything.
 */
using Rhino.Runtime.Code.Editing;
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.transformSelectedToUpper", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class TransformSelectedToUpperCommand : WithCodeCommand
{
    /// <summary>
    /// Overridden with no initializer, so this override holds its type's default value rather than
    /// any value set in the base class.
    /// </summary>
    public override OptionsScope OptionsScope { get; protected set; }

    public TransformSelectedToUpperCommand()
    {
        Title = LocalizeString("Transform To Uppercase", 611);
        Description = LocalizeString("Transform selected text to uppercase", 612);
    }

    public override async Task ExecuteWith(RCE rce)
    {
        Code? codeCtx = rce.ActiveState.ActiveCode?.Code;

        if (codeCtx is not null)
            await rce
                .Codes
                .Editors
                .TransformSelectedToCase(
                    codeCtx,
                    TextCasing.Upper);
    }
}
