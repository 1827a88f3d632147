/*
 * Changes the explorer's working directory by filling in the base change directory flow. That flow
 * asks a storage site for a path, pushes an undoable action and then switches. Switching here only
 * sets the explorer directory and shows or hides the browser.
 */
using System;
using System.Threading.Tasks;
using System.Text.Json.Serialization;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Defines a command that changes working (explorer) directory.
/// </summary>
[Serializable]
[CommandId("editor.explorerChangeDir", NonEmbedded = true)]
sealed class ExplorerChangeDirectoryCommand : ChangeDirectoryCommand
{
    /// <summary>
    /// Defines a command action that changes explorer working directory.
    /// </summary>
    public sealed class Action : ChangeDirectoryCommandAction
    {
        /// <summary>
        /// Static, so both localized strings are looked up once and shared by every action.
        /// </summary>
        static readonly string s_name = Localization.LocalizeString("Explore {0}", 651);
        static readonly string s_clear = Localization.LocalizeString("Clear Explorer", 652);

        /// <summary>
        /// A null redo target means the explorer is being cleared, and the action gets the clear
        /// name. Otherwise the target URI fills the format's placeholder.
        /// </summary>
        public Action(ChangeDirectoryCommand command, Uri undoTo, Uri redoTo)
            : base(command, redoTo is null ? s_clear : string.Format(s_name, redoTo), undoTo, redoTo) { }
    }

    public ExplorerChangeDirectoryCommand()
    {
        Title = Localization.LocalizeString("Change Explorer Directory", 68);
        Description = Localization.LocalizeString("Change explorer directory", 69);
    }

    /// <inheritdoc/>
    public override ChangeDirectoryCommandAction CreateAction(RCE rce, Uri directoryUri)
    {
        // The current directory becomes the undo target, so this must be called before the
        // directory changes.
        return new Action(this, rce.ActiveState.ExplorerDirectory, directoryUri);
    }

    /// <inheritdoc/>
    protected override Task SwitchTo(RCE rce, Uri directoryUri)
    {
        rce.ActiveState.ExplorerDirectory = directoryUri;
        // The browser is shown for any directory and hidden when the directory is null. Undo and
        // redo also pass through here, so they restore visibility together with the directory.
        rce.ActiveOptions.ShowBrowser = directoryUri != null;
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override string GetSiteOpenPrompt()
    {
        return LOC.STR("Select Directory");
    }
}
