/*
 * Adds a shared resource to a project. The user picks a storage site, the site is opened, and a
 * file is loaded from it; only the loaded storage's uri goes into a new ProjectResource. Execute
 * with ProjectAddResourceCommandArgs holds the arguments for the length of the inner Execute call
 * so that ExecuteWith can read them. Errors while opening the site, loading or adding are logged
 * and shown as an error notification.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Projects;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Themes;
using Rhino.UI;
using System;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// The project the shared resource is added to.
/// </summary>
readonly struct ProjectAddResourceCommandArgs
{
    public IProject Project { get; }

    public ProjectAddResourceCommandArgs(IProject project) => Project = project;
}

/// <summary>
/// Adds a file the user picks to the project's shared resources.
/// </summary>
[CommandId("editor.projectAddResource", Keys.None, true, false)]
internal sealed class ProjectAddResourceCommand : WithProjectCommand, ICommandWithArgs<ProjectAddResourceCommandArgs>
{
    ProjectAddResourceCommandArgs? ICommandWithArgs<ProjectAddResourceCommandArgs>.Arguments { get; set; }

    public void Execute(ProjectAddResourceCommandArgs args)
    {
        using (new ArgsProvider<ProjectAddResourceCommandArgs>(this, args))
        {
            Execute();
        }
    }

    public ProjectAddResourceCommand()
    {
        Title = Localization.LocalizeString("Add Shared Resource", "Name of command to add project shared resource");
        Description = Localization.LocalizeString("Add shared resource to project", "Add project shared resource command description");
    }

    /// <summary>
    /// Without arguments the active project gets the resource; cancelling the site or file choice
    /// adds nothing.
    /// </summary>
    public override async Task ExecuteWith(RCE rce)
    {
        // A project given in the arguments takes precedence over the active project; when neither
        // exists the command returns without asking for anything.
        var project = ((ICommandWithArgs<ProjectAddResourceCommandArgs>)this).Arguments?.Project
            ?? rce.ActiveState.ActiveProject?.Project;
        if (project is null)
        {
            return;
        }

        var prompt = Localization.LocalizeString("Add Shared Resource", "Add project shared resource dialog text");
        // Choosing the site is awaited outside the try, so only opening, loading and adding are
        // covered by the error handling below.
        var site = await rce.SelectStorageSiteWhereCanOpenAsync<Form>(prompt);
        if (site is null)
        {
            return;
        }

        try
        {
            // The using declaration disposes the context when the try block ends, whether Load
            // returns storage, returns null, or the add throws.
            using var context = site.Open(rce, ThemeRegistry.StorageSiteTheme);
            if (context.Load(prompt) is { } storage)
            {
                // Only the storage's uri is recorded; the file's content is not copied into the
                // project.
                project.Resources.Add(new ProjectResource(storage.Uri));
            }
        }
        catch (Exception ex)
        {
            RhinoCode.Logger.Error($"Error adding project resource | {ex}");
            rce.NotifyError(Localization.LocalizeString("Error adding project resource", "Editor error add project resource"));
        }
    }
}
