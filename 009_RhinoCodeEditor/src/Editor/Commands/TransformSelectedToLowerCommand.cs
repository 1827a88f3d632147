/*
 * Converts the selected text of the active script to lowercase by awaiting TransformSelectedToCase
 * with TextCasing.Lower; with no active code it completes without doing anything.
 */
using Rhino.Runtime.Code.Editing;
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.transformSelectedToLower", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class TransformSelectedToLowerCommand : WithCodeCommand
{
    /// <summary>
    /// Overridden with no initializer, so this override holds its type's default value rather than
    /// any value set in the base class.
    /// </summary>
    public override OptionsScope OptionsScope { get; protected set; }

    public TransformSelectedToLowerCommand()
    {
        Title = LocalizeString("Transform To Lowercase", 605);
        Description = LocalizeString("Transform selected text to lowercase", 606);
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
                    TextCasing.Lower);
    }
}
