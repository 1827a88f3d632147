/*
 * Converts the selected text of the active script to camel case by awaiting
 * TransformSelectedToCase with TextCasing.Camel; with no active code it completes without doing
 * anything.
 */
using Rhino.Runtime.Code.Editing;
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.transformSelectedToCamel", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class TransformSelectedToCamelCommand : WithCodeCommand
{
    /// <summary>
    /// Overridden with no initializer, so this override holds its type's default value rather than
    /// any value set in the base class.
    /// </summary>
    public override OptionsScope OptionsScope { get; protected set; }

    public TransformSelectedToCamelCommand()
    {
        Title = LocalizeString("Transform To Camel Case", 603);
        Description = LocalizeString("Transform selected text to camel case", 604);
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
                    TextCasing.Camel);
    }
}
