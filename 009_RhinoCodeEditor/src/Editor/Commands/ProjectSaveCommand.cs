/*
 * Saves the active project to a storage site the user selects, and stays enabled only while the
 * project has changes that are not stored.
 */
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Servers;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Attributes;
using Rhino.UI;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.projectSave", Eto.Forms.Keys.None, true, true)]
internal sealed class ProjectSaveCommand : WithProjectCommand
{
    /// <summary>
    /// CurrentStateChange and ActiveProjectChange re-evaluate enablement when the editor state or
    /// the active project switches.
    /// </summary>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.ActiveProjectChange | StateScope.ProjectStorageChange;
    public ProjectSaveCommand()
    {
        Title = Localization.LocalizeString("Save Project", "Name of command to save project");
        Description = Localization.LocalizeString("Save current project", "Save project command description");
    }

    public override async Task ExecuteWith(RCE rce)
    {
        var project = rce.ActiveState.ActiveProject?.Project;
        // A missing project or a declined site selection ends the command without saving.
        if (project is not null
            && await rce.SelectStorageSiteWhereCanOpenAsync<Form>() is { } site)
        {
            SaveProject(rce, site, project);
        }
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // With no active project, the base class alone decides enablement.
        if (rce.ActiveState.ActiveProject is { } active)
        {
            // Enabled only while the project is not stored as it is; ProjectStorageChange in the
            // scope re-evaluates this after a save.
            Enabled &= active.LastStoredStatus != StorageStatus.Stored;
        }
    }
}
