/*
 * Adds a new script to a mutable explorer library. The library comes from explicit arguments or
 * the explorer browser, and templates from both the templates and examples browsers are gathered
 * for the add UI. With full add arguments the code is added directly at the given path in the
 * given language. Otherwise an add menu is shown at the selected path or at the library's first
 * path. Every route ends in the same kind of callback, which waits for the language, creates code
 * and opens it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Full arguments for adding without a menu: the target library, the path inside it and the
/// language of the new script.
/// </summary>
readonly struct ExplorerAddItemCommandArgs
{
    public IStorageSiteMutableLibrary StoredLibrary { get; }
    public ILibraryPath Path { get; }
    public LanguageIdentity LanguageId { get; }

    public ExplorerAddItemCommandArgs(IStorageSiteMutableLibrary storedLib, ILibraryPath path, LanguageIdentity identity)
    {
        StoredLibrary = storedLib;
        Path = path;
        LanguageId = identity;
    }
}

/// <summary>
/// Defines a command that adds code to a file system.
/// </summary>
[Serializable]
[CommandId("editor.explorerAddItem")]
sealed class ExplorerAddItemCommand : WithExplorerCommand, ICommandWithArgs<ExplorerCommandArgs>, ICommandWithArgs<ExplorerAddItemCommandArgs>
{
    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;

    public ExplorerAddItemCommand()
    {
        Title = Localization.LocalizeString("Add New Script", 66);
        Description = Localization.LocalizeString("Add new script", 67);
    }

    #region ICommandWithArgs

    ExplorerCommandArgs? ICommandWithArgs<ExplorerCommandArgs>.Arguments { get; set; }

    /// <summary>
    /// Executes this command with the given arguments.
    /// </summary>
    public void Execute(ExplorerCommandArgs args)
    {
        using (new ArgsProvider<ExplorerCommandArgs>(this, args))
        {
            Execute();
        }
    }

    ExplorerAddItemCommandArgs? ICommandWithArgs<ExplorerAddItemCommandArgs>.Arguments { get; set; }

    /// <summary>
    /// Executes this command with the given arguments.
    /// </summary>
    public void Execute(ExplorerAddItemCommandArgs args)
    {
        using (new ArgsProvider<ExplorerAddItemCommandArgs>(this, args))
        {
            Execute();
        }
    }

    #endregion

    /// <inheritdoc/>
    public override async Task ExecuteWith(RCE rce)
    {
        // With no library from arguments or the explorer, the command ends without doing anything.
        if (TryGetLibraryFromArgs(rce, out IStorageSiteMutableLibrary? storedLib))
        {
            // Templates from the templates browser come first, then those from examples; each
            // browser is queried only when it has a library.
            var templates = new List<Template>();
            if (rce.Browser.Templates.HasLibrary)
            {
                foreach (var item in rce.Browser.Templates.QueryTemplates())
                    templates.Add(item);
            }
            if (rce.Browser.Examples.HasLibrary)
            {
                foreach (var item in rce.Browser.Examples.QueryTemplates())
                    templates.Add(item);
            }

            // Only add arguments make this true, and then the menu is skipped and AddCode gets the
            // path and language directly.
            if (TryGetLanguageIdentityFromArgs(out var identity, out var path))
            {
                await AddCode(rce, storedLib, path, identity, async scriptData =>
                {
                    // The language must be ready before CreateCode builds code from the script
                    // data; opening failures are logged and shown as a notification instead of
                    // being thrown out of the callback.
                    await rce.WaitLanguageReadyAsync(scriptData);
                    var code = scriptData.CreateCode();
                    try
                    {
                        BaseCommand.OpenItem(rce, code, new() { AddAfterActive = false });
                    }
                    catch (Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error opening new explorer item | {ex}");
                        rce.NotifyError(Localization.LocalizeString("Error opening new explorer item", 347));
                    }
                }, templates);
                return;
            }
            else if (rce.Browser.Explorer.TryGetSelectedPath(out path))
            {
                // With no add arguments, a selected explorer path places the menu there.
                new ExplorerAddMenu(rce, storedLib, path, async scriptData =>
                {
                    await rce.WaitLanguageReadyAsync(scriptData);
                    var code = scriptData.CreateCode();
                    try
                    {
                        BaseCommand.OpenItem(rce, code, new() { AddAfterActive = false });
                    }
                    catch (Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error opening new explorer item | {ex}");
                        rce.NotifyError(Localization.LocalizeString("Error opening new explorer item", 347));
                    }
                }, templates).Show();
            }
            else
            {
                // No selected path: the menu opens at the first path the library reports, and
                // First throws if it reports none.
                path = storedLib.GetPaths().First();
                new ExplorerAddMenu(rce, storedLib, path, async scriptData =>
                {
                    await rce.WaitLanguageReadyAsync(scriptData);
                    var code = scriptData.CreateCode();
                    try
                    {
                        BaseCommand.OpenItem(rce, code, new() { AddAfterActive = false });
                    }
                    catch (Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error opening new explorer item | {ex}");
                        rce.NotifyError(Localization.LocalizeString("Error opening new explorer item", 347));
                    }
                }, templates).Show();
            }
        }
    }

    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // No selection is required, because ExecuteWith falls back to the library's first path.
        Enabled = Enabled &&
            rce.Browser.Explorer.IsStorageSiteMutableLibrary &&
            !rce.Browser.Explorer.IsReadOnly;
    }

    /// <summary>
    /// Picks the library in a fixed order: explorer arguments, then add arguments, then the
    /// explorer browser's library. It returns false, with storedLib null, only when all three fail.
    /// Example: with both argument kinds set, the ExplorerCommandArgs library is the one used.
    /// </summary>
    private bool TryGetLibraryFromArgs(RCE rce, out IStorageSiteMutableLibrary? storedLib)
    {
        storedLib = null;
        // Arguments is a nullable struct here, so the empty property pattern both checks for a
        // value and unwraps it.
        if (((ICommandWithArgs<ExplorerCommandArgs>)this).Arguments is { } args0)
        {
            storedLib = args0.StoredLibrary;
            return true;
        }

        if (((ICommandWithArgs<ExplorerAddItemCommandArgs>)this).Arguments is { } args1)
        {
            storedLib = args1.StoredLibrary;
            return true;
        }

        if (rce.Browser.Explorer.TryGetLibrary(out IStorageSiteMutableLibrary? _storedLib))
        {
            storedLib = _storedLib;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only add arguments carry a language and a path; with ExplorerCommandArgs alone both stay
    /// null, and the caller falls through to the menu branches.
    /// </summary>
    private bool TryGetLanguageIdentityFromArgs(out LanguageIdentity? identity, out ILibraryPath? path)
    {
        identity = null;
        path = null;
        if (((ICommandWithArgs<ExplorerAddItemCommandArgs>)this).Arguments is { } args)
        {
            identity = args.LanguageId;
            path = args.Path;
            return true;
        }
        return false;
    }
}
