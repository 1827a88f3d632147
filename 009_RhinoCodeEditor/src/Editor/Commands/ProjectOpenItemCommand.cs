/*
 * Opens the code item chosen in the project browser, or one passed in as CodeOpenArgs, in the
 * editor. ExecuteWith resolves the item from the arguments or the browser selection, waits for its
 * language and hands it to BaseCommand.OpenItem, reporting failures as a notice. UpdateState
 * enables the command only for selections that hold code or library code.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels.Browsers.ProjectTree;
using RhinoCodeEditor.Editor.Panels.Browsers.ProjectTree.Items;
using RhinoCodeEditor.Languages;
using Rhino.UI;
using System;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.projectOpenItem", Eto.Forms.Keys.None, true, false)]
internal sealed class ProjectOpenItemCommand : WithProjectCommand, ICommandWithArgs<CodeOpenArgs>
{
    CodeOpenArgs? ICommandWithArgs<CodeOpenArgs>.Arguments { get; set; }

    /// <summary>
    /// Re-evaluated when the browser selection changes, because enablement depends on what is
    /// selected in the project tree.
    /// </summary>
    public override StateScope StateScope { get; protected set; }
        = StateScope.CurrentStateChange | StateScope.ActiveProjectChange | StateScope.BrowserSelectionChanged;

    public void Execute(CodeOpenArgs args)
    {
        using (new ArgsProvider<CodeOpenArgs>(this, args))
        {
            Execute();
        }
    }

    public ProjectOpenItemCommand()
    {
        Title = Localization.LocalizeString("Open Project Item", "Name for open project item command");
        Description = Localization.LocalizeString("Open selected project item", "Open project item command description");
    }

    public override async Task ExecuteWith(RCE rce)
    {
        if (!rce.ActiveState.HasProject)
        {
            return;
        }

        // Sources are tried in order: explicit arguments, then selected project code, then
        // selected library code, which may itself be null.
        ICode? code = null;
        if (((ICommandWithArgs<CodeOpenArgs>)this).Arguments is CodeOpenArgs args)
        {
            code = args.Code;
        }
        else if (rce.Browser.Project.TryGetSelectedCode(out ProjectCode? projectCode))
        {
            code = projectCode;
        }
        else
        {
            code = rce.Browser.Project.SelectedLibraryCode;
        }

        // Check for direct opening code item from tree, i.e. opening an html file
        if (code is null && rce.Browser.Project.TryGetSelectedPath(out ProjectPath? projectPath) && !projectPath.Uri.IsDirectoryUri() && StorageEntry.TryCreate(projectPath.Uri, out var item))
        {
            // Used only when nothing earlier matched and the selected path is a file rather than a
            // directory, and a storage entry can be built from it.
            code = item;
        }

        if (code is null)
        {
            return;
        }

        // Waiting first makes sure the language is ready before the editor opens the item.
        await rce.WaitLanguageReadyAsync(code);

        try
        {
            BaseCommand.OpenItem(rce, code);
        }
        catch (Exception ex)
        {
            RhinoCode.Logger.Error($"Error opening project item | {ex}");
            rce.NotifyError(Localization.LocalizeString("Error opening project item", "Editor error open project item"));
        }

    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        Enabled &= rce.Browser.Project.HasSelectedCode || rce.Browser.Project.HasSelectedLibraryCode;
    }
}
