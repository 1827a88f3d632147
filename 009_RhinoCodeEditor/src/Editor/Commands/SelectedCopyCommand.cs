/*
 * Copy command that delegates to CopySelected on the editors of the RCE instance and returns an
 * already-completed task without awaiting anything.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.copySelected", Keys.C, @native: true, ignoreKeys: false)]
internal sealed class SelectedCopyCommand : WithCodeCommand
{
    public SelectedCopyCommand()
    {
        Title = LocalizeString("Copy", 176);
        Description = LocalizeString("Copy selected text", 177);
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.Codes.Editors.CopySelected();

        return Task.CompletedTask;
    }
}
