/*
 * Points the explorer at the folder containing the active code and brings the explorer browser
 * forward, pushing an undoable change directory action first.
 */
using System;
using System.Threading.Tasks;

using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Defines a command that changes working (explorer) directory
/// to the active code's directory.
/// </summary>
[Serializable]
[CommandId("editor.explorerChangeDirActiveCode", NonEmbedded = true)]
sealed class ExplorerChangeDirectoryToActiveCodeCommand : WithCodeStoredCommand
{
    public ExplorerChangeDirectoryToActiveCodeCommand()
    {
        Title = Localization.LocalizeString("Explore Path", 70);
        Description = Localization.LocalizeString("Change explorer directory to active script location", 71);
    }

    /// <inheritdoc/>
    public override Task ExecuteWith(RCE rce)
    {
        // Does nothing unless there is active state code whose storage has a URI and that URI has
        // a parent.
        if (rce.ActiveState.ActiveCode is IStateCode c &&
            c.Code.Storage.Uri is Uri uri &&
            uri.GetParentUri() is Uri dir)
        {
            // The action is created before the assignment so that it records the previous
            // directory as its undo target.
            var action = rce.ActiveCommands.Find<ExplorerChangeDirectoryCommand>().CreateAction(rce, dir);
            rce.Actions.Push(action);
            rce.ActiveState.ExplorerDirectory = dir;
            // Besides the directory, the explorer tab is selected and the browser is shown.
            rce.ActiveState.ActiveBrowser = BrowsersTray.Explorer;
            rce.ActiveOptions.ShowBrowser = true;
        }
        return Task.CompletedTask;
    }
}
