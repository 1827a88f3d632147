/*
 * Unfolds marked regions in the active script by awaiting the editors' UnfoldRegions on its code;
 * with no active code the command completes without doing anything.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.unfoldAllMarkedRegions", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class UnfoldAllMarkedRegionsCommand : WithCodeCommand
{
    /// <summary>
    /// Overridden with no initializer, so this override holds its type's default value.
    /// </summary>
    public override OptionsScope OptionsScope { get; protected set; }

    public UnfoldAllMarkedRegionsCommand()
    {
        Title = LocalizeString("Unfold All Regions", 613);
        Description = LocalizeString("Unfold all marked regions in the active script", 614);
    }

    public override async Task ExecuteWith(RCE rce)
    {
        Code? codeCtx = rce.ActiveState.ActiveCode?.Code;

        if (codeCtx is not null)
            await rce.Codes.Editors.UnfoldRegions(codeCtx);
    }
}
