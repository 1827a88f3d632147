/*
 * Editor command that closes the editor through the RCE instance and stays disabled whenever the
 * editor was launched with the Embedded option set.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.closeEditor", Keys.None, @native: true, ignoreKeys: false)]
internal sealed class CloseEditorCommand : WithInitCommand
{
    public CloseEditorCommand()
    {
        Title = LocalizeString("Close Editor", 192);
        Description = LocalizeString("Close editor", 193);
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.Close();

        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // &= only narrows the base result, so an embedded launch disables the command but a
        // non-embedded one cannot re-enable it.
        Enabled &= !rce.LaunchOptions.Embedded;
    }
}
