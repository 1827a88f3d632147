/*
 * Cut command that delegates to CutSelected on the editors of the RCE instance and returns an
 * already-completed task without awaiting anything.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.cutSelected", Keys.X, @native: true, ignoreKeys: false)]
internal sealed class SelectedCutCommand : WithCodeCommand
{
    public SelectedCutCommand()
    {
        Title = LocalizeString("Cut", 178);
        Description = LocalizeString("Cut selected text", 179);
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.Codes.Editors.CutSelected();

        return Task.CompletedTask;
    }
}
