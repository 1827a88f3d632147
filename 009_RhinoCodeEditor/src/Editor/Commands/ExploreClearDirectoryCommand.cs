/*
 * Clears the explorer directory as an undoable step. It reuses the explorer change directory
 * command's action, so undo goes back through that command and restores the previous directory.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Rhino.UI;

using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Defines a command that clears explorer directory.
/// </summary>
[Serializable]
[CommandId("editor.explorerClearDir", NonEmbedded = true)]
sealed class ExploreClearDirectoryCommand : WithEditorReadyNotEmbeddedCommand
{
    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.ExplorerDirectoryChanged;

    public ExploreClearDirectoryCommand()
    {
        Title = Localization.LocalizeString("Clear Explorer", 649);
        Description = Localization.LocalizeString("Clears explorer directories", 650);
    }

    /// <inheritdoc/>
    public override Task ExecuteWith(RCE rce)
    {
        // The action must be created before the directory is cleared, because CreateAction records
        // the current ExplorerDirectory as the undo target; the null redo target gives the action
        // the clear name.
        var action = rce.ActiveCommands.Find<ExplorerChangeDirectoryCommand>().CreateAction(rce, null);
        rce.Actions.Push(action);
        // Set directly rather than through the action, since the action was only pushed for undo
        // and redo.
        rce.ActiveState.ExplorerDirectory = null;
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // Enabled only while an explorer directory is set.
        Enabled = Enabled && rce.ActiveState.HasExplorerDirectory;
    }
}
