/*
 * Opens explorer items for editing: either code passed in explicit open arguments or the code
 * selected in the explorer browser. In both cases the code's language is awaited first, and if
 * that yields a project, the project is opened instead of the single item. Small argument structs
 * are also defined here. One pairs a mutable library with nothing else and another pairs it with a
 * code item, for the other explorer commands.
 */
using System;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels;
using Rhino.UI;

using Rhino.Runtime.Code.Projects;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Arguments naming only a target library; ExplorerAddItemCommand takes its library from these
/// before anything else.
/// </summary>
struct ExplorerCommandArgs
{
    public IStorageSiteMutableLibrary StoredLibrary { get; }
    public ExplorerCommandArgs(IStorageSiteMutableLibrary storedLib)
    {
        StoredLibrary = storedLib;
    }
}

/// <summary>
/// Arguments naming a library and one code item in it; the remove and rename commands accept them.
/// </summary>
struct ExplorerItemCommandArgs
{
    public IStorageSiteMutableLibrary StoredLibrary { get; }
    public ICode Code { get; }
    public ExplorerItemCommandArgs(IStorageSiteMutableLibrary storedLib, ICode code)
    {
        StoredLibrary = storedLib;
        Code = code;
    }
}

/// <summary>
/// Defines a command that opens selected explorer item.
/// </summary>
[Serializable]
[CommandId("editor.explorerOpenItem")]
sealed class ExplorerOpenItemCommand : WithExplorerCommand, ICommandWithArgs<CodeOpenDroppedArgs>, ICommandWithArgs<CodeOpenArgs>
{
    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;

    public ExplorerOpenItemCommand()
    {
        Title = Localization.LocalizeString("Open Selected Script", 72);
        Description = Localization.LocalizeString("Open selected script to edit", 73);
    }

    #region ICommandWithArgs

    CodeOpenDroppedArgs? ICommandWithArgs<CodeOpenDroppedArgs>.Arguments { get; set; }

    /// <summary>
    /// Executes this command with the given arguments.
    /// </summary>
    public void Execute(CodeOpenDroppedArgs args)
    {
        using (new ArgsProvider<CodeOpenDroppedArgs>(this, args))
        {
            Execute();
        }
    }

    CodeOpenArgs? ICommandWithArgs<CodeOpenArgs>.Arguments { get; set; }

    /// <summary>
    /// Executes this command with the given arguments.
    /// </summary>
    public void Execute(CodeOpenArgs args)
    {
        using (new ArgsProvider<CodeOpenArgs>(this, args))
        {
            Execute();
        }
    }

    #endregion

    /// <inheritdoc/>
    public override async Task ExecuteWith(RCE rce)
    {
        // Default options; only AddAfterActive is taken from arguments below.
        AddOptions opts = new();
        // Explicit open arguments take precedence: their code is opened and the method returns, so
        // drop arguments and the selection are ignored.
        if (((ICommandWithArgs<CodeOpenArgs>)this).Arguments is { } argsOpen)
        {
            opts.AddAfterActive = argsOpen.AddAfterActive;
            await rce.WaitLanguageReadyAsync(argsOpen.Code, out IProject? proj);
            try
            {
                // When a project was found, the project is opened and the add options are not
                // used.
                if (proj is not null)
                    BaseCommand.OpenProject(rce, proj);
                else
                    BaseCommand.OpenItem(rce, argsOpen.Code, opts);
            }
            catch (Exception ex)
            {
                // Failures are logged in full and reported to the user instead of faulting the
                // command's task.
                RhinoCode.Logger.Error($"Error opening explorer item | {ex}");
                rce.NotifyError(Localization.LocalizeString("Error opening explorer item", 348));
            }
            return;

        }
        // Drop arguments only change placement; the item still comes from the explorer selection.
        if (((ICommandWithArgs<CodeOpenDroppedArgs>)this).Arguments is { } args)
        {
            opts.AddAfterActive = args.AddAfterActive;
        }
        // Any selected code item is opened.
        if (rce.Browser.Explorer.TryGetSelectedCode<ICode>(out var item))
        {
            // Same order as above: wait for the language, then open the project if one came back,
            // else the item.
            await rce.WaitLanguageReadyAsync(item, out IProject? proj);
            try
            {
                if (proj is not null)
                    BaseCommand.OpenProject(rce, proj);
                else
                    BaseCommand.OpenItem(rce, item, opts);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error($"Error opening explorer item | {ex}");
                rce.NotifyError(Localization.LocalizeString("Error opening explorer item", 349));
            }
        }
    }

    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
 
        // Enabled follows only whether explorer code is selected.
        Enabled = rce.Browser.Explorer.HasSelectedCode;
    }
}
