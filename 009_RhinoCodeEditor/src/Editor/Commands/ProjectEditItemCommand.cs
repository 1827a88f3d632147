/*
 * Opens an edit dialog for the active project. When the project browser has a selected project
 * code, its code dialog opens; otherwise the project's own dialog opens. The method runs
 * synchronously and always returns a completed task. Its state scope adds project and
 * browser-selection changes.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Projects;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;
using Rhino.UI;
using System;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Edits the selected project script in its edit dialog, or the project itself when no script is
/// selected.
/// </summary>
[CommandId("editor.projectEditItem", Keys.None, true, false)]
internal sealed class ProjectEditItemCommand : WithProjectCommand
{
    public override StateScope StateScope { get; protected set; }
        = StateScope.CurrentStateChange | StateScope.ActiveProjectChange | StateScope.BrowserSelectionChanged;

    public ProjectEditItemCommand()
    {
        Title = Localization.LocalizeString("Edit Project Item", "Name of command to edit project item");
        Description = Localization.LocalizeString("Edit selected project item", "Edit project item command description");
    }

    public override Task ExecuteWith(RCE rce)
    {
        // Without an active project no dialog opens.
        var project = rce.ActiveState.ActiveProject?.Project;
        if (project is null)
        {
            return Task.CompletedTask;
        }

        try
        {
            // The tray is refreshed only when the dialog was submitted.
            var edited = rce.Browser.Project.TryGetSelectedCode(out ProjectCode? projectCode)
                ? ProjectEditCodeDialog.Edit(rce, project, projectCode)
                : ProjectEditDialog.Edit(rce, project);
            if (edited)
            {
                rce.Browser.Project.RefreshProject();
            }
        }
        catch (Exception ex)
        {
            // An exception from either dialog or from the refresh is logged and shown to the user.
            // The method still returns a completed task, so callers see no faulted task.
            RhinoCode.Logger.Error($"Error editing project item | {ex}");
            rce.NotifyError(Localization.LocalizeString("Error editing project item", "Editor error edit project item"));
        }

        return Task.CompletedTask;
    }
}
