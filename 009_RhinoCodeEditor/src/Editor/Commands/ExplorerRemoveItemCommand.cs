/*
 * Removes an explorer path or a code item from a mutable library. Path arguments are tried first,
 * then item arguments, then the explorer selection. A path goes to RemovePath and a code item to
 * RemoveItem.
 */
using System;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Arguments naming a library and a path within it, for commands that act on a path rather than a
/// code item.
/// </summary>
struct ExplorerPathCommandArgs
{
    public IStorageSiteMutableLibrary StoredLibrary { get; }
    public ILibraryPath Path { get; }
    public ExplorerPathCommandArgs(IStorageSiteMutableLibrary storedLib, ILibraryPath path)
    {
        StoredLibrary = storedLib;
        Path = path;
    }
}

/// <summary>
/// Defines a command that removes a file system item.
/// </summary>
[Serializable]
[CommandId("editor.explorerRemoveItem")]
sealed class ExplorerRemoveItemCommand : WithExplorerCommand, ICommandWithArgs<ExplorerPathCommandArgs>, ICommandWithArgs<ExplorerItemCommandArgs>
{
    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;

    public ExplorerRemoveItemCommand()
    {
        Title = Localization.LocalizeString("Remove Selected Script", 74);
        Description = Localization.LocalizeString("Remove selected script", 75);
    }

    #region ICommandWithArgs

    /// <summary>
    /// Explicit implementation keeps the property off the public surface; each argument type has
    /// its own slot.
    /// </summary>
    ExplorerPathCommandArgs? ICommandWithArgs<ExplorerPathCommandArgs>.Arguments { get; set; }

    /// <summary>
    /// Executes this command with the given arguments.
    /// </summary>
    public void Execute(ExplorerPathCommandArgs args)
    {
        // Execute runs inside the provider's using block, and the provider is disposed as soon as
        // Execute returns.
        using (new ArgsProvider<ExplorerPathCommandArgs>(this, args))
        {
            Execute();
        }
    }

    ExplorerItemCommandArgs? ICommandWithArgs<ExplorerItemCommandArgs>.Arguments { get; set; }

    /// <summary>
    /// Executes this command with the given arguments.
    /// </summary>
    public void Execute(ExplorerItemCommandArgs args)
    {
        using (new ArgsProvider<ExplorerItemCommandArgs>(this, args))
        {
            Execute();
        }
    }

    #endregion

    /// <inheritdoc/>
    public override Task ExecuteWith(RCE rce)
    {
        // The checks run in this order and the first that succeeds wins, so path arguments are
        // handled even when item arguments or a selection also exist.
        if (TryGetLibraryPathFromArgs(out var _storedLib, out var _path))
        {
            RemovePath(rce, _storedLib, _path);
        }
        else if (TryGetLibraryCodeFromArgs(out var _storedLib1, out var code))
        {
            // Item arguments bring their own library, so the explorer's library is not consulted
            // here.
            RemoveItem(rce, _storedLib1, code);
        }
        else if (rce.Browser.Explorer.TryGetSelectedCode(out ICode? code1) &&
            rce.Browser.Explorer.TryGetLibrary(out IStorageSiteMutableLibrary? storedLib))
        {
            // Fallback: both a selected code item and a mutable explorer library are needed;
            // otherwise nothing is removed and the task still completes.
            RemoveItem(rce, storedLib, code1);
        }
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // Needs a mutable, writable explorer library with code selected, on top of the base
        // result.
        Enabled = Enabled &&
            rce.Browser.Explorer.IsStorageSiteMutableLibrary &&
            !rce.Browser.Explorer.IsReadOnly &&
            rce.Browser.Explorer.HasSelectedCode;
    }
}
