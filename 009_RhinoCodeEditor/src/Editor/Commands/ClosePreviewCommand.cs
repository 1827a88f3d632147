/*
 * Command that closes the active state's preview tab; it declares a state scope covering
 * current-state and preview changes, and is enabled only while the active state reports a preview.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using static RhinoCodeEditor.Editor.StateScope;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.closePreview", Keys.None, @native: true, ignoreKeys: false)]
internal sealed class ClosePreviewCommand : WithInitCommand
{
    public override StateScope StateScope { get; protected set; } = CurrentStateChange | PreviewChanged;

    public ClosePreviewCommand()
    {
        Title = LocalizeString("Close Preview", 194);
        Description = LocalizeString("Close preview tab", 195);
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.ActiveState.ClosePreview();

        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // &= keeps any disable already decided by the base UpdateState, so having a preview alone
        // never enables the command.
        Enabled &= rce.ActiveState.HasPreview;
    }
}
