/*
 * Paste command that delegates to PasteSelected on the editors of the RCE instance and returns an
 * already-completed task without awaiting anything.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.pasteClipboard", Keys.V, @native: true, ignoreKeys: false)]
internal sealed class SelectedPasteCommand : WithCodeCommand
{
    public SelectedPasteCommand()
    {
        Title = LocalizeString("Paste", 180);
        Description = LocalizeString("Paste clipboard text", 181);
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.Codes.Editors.PasteSelected();

        return Task.CompletedTask;
    }
}
