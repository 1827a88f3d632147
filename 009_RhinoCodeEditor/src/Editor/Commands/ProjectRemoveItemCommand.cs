/*
 * Removes the item selected in the project browser from the active project. ExecuteWith checks the
 * kinds of selection in a fixed order and acts on the first match. UpdateState enables the command
 * when any removable kind is selected.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Contexts;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels.Browsers.ProjectTree.Items;
using RhinoCodeEditor.Editor.Panels.Toolbar;
using RhinoCodeEditor.Languages;
using Rhino.UI;
using System.Threading.Tasks;

using ILibrary = Rhino.Runtime.Code.ILibrary;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.projectRemoveItem", Eto.Forms.Keys.None, true, true)]
internal sealed class ProjectRemoveItemCommand : WithProjectCommand
{
    public override StateScope StateScope { get; protected set; }
        = StateScope.CurrentStateChange | StateScope.ActiveProjectChange | StateScope.BrowserSelectionChanged;

    public ProjectRemoveItemCommand()
    {
        Title = Localization.LocalizeString("Remove Project Item", "Name of command to remove project item");
        Description = Localization.LocalizeString("Remove selected item from project", "Remove project item command description");
    }

    public override async Task ExecuteWith(RCE rce)
    {
        var project = rce.ActiveState.ActiveProject?.Project;
        // Order matters: code is tried before library code, library code before the library that
        // holds it, and a plain path last. A selection that fits several kinds is handled as the
        // first one.
        if (rce.Browser.Project.TryGetSelectedCode(out ProjectCode? projectCode))
        {
            RemoveItem(rce, project, projectCode);
        }
        else if (rce.Browser.Project.SelectedLibraryCode is var libraryCode && libraryCode is not null
            && rce.Browser.Project.SelectedLibrary is var selectedLibrary && selectedLibrary is not null)
        {
            // Library code is removed from its storage, not from the project. The site for the
            // library's base URI must give a mutable library, which is passed to
            // ExplorerRemoveItemCommand; otherwise nothing happens.
            if (await rce.SelectStorageSiteOfUriAsync(((ILibrary)selectedLibrary).Base) is { } site
                && site.QueryFast(((ILibrary)selectedLibrary).Base, selectedLibrary.LanguageSpec) is IStorageSiteMutableLibrary mutable)
            {
                var command = rce.ActiveCommands.Find<ExplorerRemoveItemCommand>();
                command.Execute(new ExplorerItemCommandArgs(mutable, libraryCode));
            }
        }
        else if (rce.Browser.Project.SelectedLibrary is { } library)
        {
            // A selected library with no selected code inside it is dropped from the project's
            // library list.
            project!.Libraries.Remove(library);
        }
        else if (rce.Browser.Project.SelectedResource is { } resource)
        {
            project!.Resources.Remove(resource);
        }
        else if (rce.Browser.Project.TryGetSelectedPath(out ProjectPath? projectPath))
        {
            RemovePath(rce, project, projectPath);
        }
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Read-only paths and read-only code never enable the command, while any selected library,
        // library code or resource does.
        Enabled &= (rce.Browser.Project.HasSelectedPath
            && rce.Browser.Project.TryGetSelectedPath(out ProjectPath? projectPath)
            && !projectPath.IsReadOnly
            )
            || (rce.Browser.Project.HasSelectedCode
                && rce.Browser.Project.TryGetSelectedCode(out ProjectCode? projectCode)
                && !projectCode.IsReadOnly)
            || rce.Browser.Project.HasSelectedLibrary
            || rce.Browser.Project.HasSelectedLibraryCode
            || rce.Browser.Project.HasSelectedResource;
    }
}
