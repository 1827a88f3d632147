using System;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

using Eto.Forms;

using RhinoCodeEditor;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Defines a command for changing working directory.
/// </summary>
[Serializable]
abstract class ChangeDirectoryCommand : WithEditorReadyNotEmbeddedCommand
{
    /// <summary>
    /// Defines a command action for changing working directory.
    /// </summary>
    public abstract class ChangeDirectoryCommandAction : CommandAction
    {
        /// <summary>
        /// Field used by both Undo and Redo, so replaying either direction goes through the same
        /// command's SwitchTo.
        /// </summary>
        readonly ChangeDirectoryCommand _command;
        /// <summary>
        /// Directory that was active before this change; may be null when nothing was shown, and
        /// undoing then clears the explorer.
        /// </summary>
        readonly Uri _undoTo;
        /// <summary>
        /// Directory this change moved to; null for an action that cleared the explorer.
        /// </summary>
        readonly Uri _redoTo;

        protected ChangeDirectoryCommandAction(ChangeDirectoryCommand command, string name, Uri undoTo, Uri redoTo) : base(name)
        {
            _command = command;
            _undoTo = undoTo;
            _redoTo = redoTo;
        }

        /// <inheritdoc/>
        public override Task Redo(RCE rce)
        {
            return _command.SwitchTo(rce, _redoTo);
        }

        /// <inheritdoc/>
        public override Task Undo(RCE rce)
        {
            return _command.SwitchTo(rce, _undoTo);
        }
    }

    /// <inheritdoc/>
    public override async Task ExecuteWith(RCE rce)
    {
        // Nothing happens unless the user picks a site; cancelling leaves the undo stack and state
        // untouched.
        if (await rce.SelectStorageSiteWhereCanOpenAsync<Form>() is IStorageSite site)
        {
            using (var ctx = site.Open(rce, ThemeRegistry.StorageSiteTheme))
            {
                // A null path (prompt dismissed) pushes no action.
                if (ctx.GetPath(GetSiteOpenPrompt()) is Uri uri)
                {
                    // The action must be created before SwitchTo, because CreateAction reads the
                    // current directory as the undo target.
                    rce.Actions.Push(CreateAction(rce, uri));
                    await SwitchTo(rce, uri);
                }
            }
        }
    }

    /// <summary>
    /// Creates a new instance of <see cref="ChangeDirectoryCommandAction"/>.
    /// </summary>
    public abstract ChangeDirectoryCommandAction CreateAction(RCE rce, Uri directoryUri);

    /// <summary>
    /// Changes directory to the specified site.
    /// </summary>
    protected abstract Task SwitchTo(RCE rce, Uri directoryUri);

    /// <summary>
    /// Gets the prompt that is displayed when opening a storage site.
    /// </summary>
    protected abstract string GetSiteOpenPrompt();
}
