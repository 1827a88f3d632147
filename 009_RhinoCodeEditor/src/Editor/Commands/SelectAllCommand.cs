/*
 * Select-all command that hands the whole job to MacHelpers.MacSelectAll and returns an
 * already-completed task, so callers that await it resume at once.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Extensions;
using static Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.selectAll", Keys.A, @native: true, ignoreKeys: false)]
internal sealed class SelectAllCommand : WithEditorReadyCommand
{
    public SelectAllCommand()
    {
        Title = LocalizeString("Select All", 174);
        Description = LocalizeString("Select all the text", 175);
    }

    public override Task ExecuteWith(RCE rce)
    {
        MacHelpers.MacSelectAll();

        return Task.CompletedTask;
    }
}
