/*
 * Saves the active project to a new location on a storage site the user chooses.
 */
using Rhino.Runtime.Code.Projects;
using RhinoCodeEditor.Attributes;
using Rhino.UI;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.projectSaveAs", Eto.Forms.Keys.None, true, true)]
internal sealed class ProjectSaveAsCommand : WithProjectCommand
{
    public ProjectSaveAsCommand()
    {
        Title = Localization.LocalizeString("Save Project As", "Name of command to save project as");
        Description = Localization.LocalizeString("Save current project as", "Save project as command description");
    }

    public override async Task ExecuteWith(RCE rce)
    {
        var project = rce.ActiveState.ActiveProject?.Project;
        // Without an active project no site is requested, and declining the site selection also
        // ends the command without saving.
        if (project is not null
            && await rce.SelectStorageSiteWhereCanOpenAsync<Form>() is { } site)
        {
            SaveProjectAs(rce, site, project);
        }
    }
}
