/*
 * Publishes the active project through the publish dialog, but only when the project has storage,
 * that is, once it has been saved.
 */
using Rhino.Runtime.Code.Projects;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;
using RhinoCodeEditor.Editor.Panels.Browsers.ProjectTree.Items;
using Rhino.UI;
using System.Threading.Tasks;

using IStorable = Rhino.Runtime.Code.Storage.IStorable;
namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.projectPublish", Eto.Forms.Keys.None, true, true)]
internal sealed class ProjectPublishCommand : WithProjectCommand
{
    public ProjectPublishCommand()
    {
        Title = Localization.LocalizeString("Publish Project", "Name of command for publish project");
        Description = Localization.LocalizeString("Publish active project", "Publish project command description");
    }

    public override Task ExecuteWith(RCE rce)
    {
        var project = rce.ActiveState.ActiveProject.Project;
        // A project without storage is refused with a prompt, and the command completes without
        // publishing.
        if (((IStorable)project).Storage is null)
        {
            rce.PromptMessage(Localization.LocalizeString("Project must be saved before publishing", "Must save project before publishing message"));
            return Task.CompletedTask;
        }

        // BatchChange gathers the state changes made by the publish dialog into one batch, which
        // ends when the dialog call returns.
        using (rce.ActiveState.BatchChange())
        {
            ProjectPublishDialog.Publish(rce, project);
        }
        return Task.CompletedTask;
    }
}
