/*
 * Opens an existing code project, either from a dropped URI or through the command itself. The
 * drag handlers check the first dropped URI against the storage sites and project servers. An
 * accepted drop creates the project and passes it to this command as ProjectOpenArgs. ExecuteWith
 * then takes one of three paths, depending on its arguments: open a ready project, load one for a
 * given server, or let the user choose the server first. The load paths end in
 * CreateAndOpenProject, which waits for the project's language before calling OpenProject.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Contexts;
using Rhino.Runtime.Code.History;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Threading;
using Rhino.Runtime.Code.Servers;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Drawing;
using RhinoCodeEditor.Highlighting;
using RhinoCodeEditor.Languages;
using RhinoCodeEditor.Themes;
using System;
using RhinoCodeEditor.Editor.Dialogs;
using static RhinoCodeEditor.Editor.Panels.Browsers.SearchTray;
using RhinoCodeEditor.Editor.Panels.Messages;
using RhinoCodeEditor.Editor.Panels.Outline;
using RhinoCodeEditor.Editor.Panels.Toolbar;
using Rhino.UI;
using RhinoCodeEditor.Editor.Inputs;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

#pragma warning disable CA1416 // Validate platform compatibility

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.projectOpen", Keys.Application | Keys.Shift | Keys.O, true, true)]
internal sealed class ProjectOpenCommand : WithEditorReadyNotEmbeddedCommand, ICommandWithArgs<ProjectOpenArgs>, ICommandWithArgs<ProjectServerCommandArgs>
{
    /// <summary>
    /// Only the first URI counts. It is a project when a storage can be made from it and at least
    /// one project server reads that storage. An empty or null URI list, or a null first entry,
    /// gives false.
    /// </summary>
    public static bool IsProjectUri(DragEventArgs e)
    {
        if (e.Data.Uris is [var uri, ..] && uri is not null
            && RhinoCode.StorageSites.TryCreateStorage(uri, out var storage)
            && RhinoCode.ProjectServers.WhereReads(storage).FirstOrDefault() is not null)
        {
            return true;
        }

        return false;

    }

    public static void UpdateFromDragArgs(RCE rce, DragEventArgs e)
    {
        e.Effects = DragEffects.Move;
        if (!e.SupportsDropDescription)
        {
            return;
        }

        // The description depends only on whether URIs are present, not on whether they name a
        // project; IsProjectUri makes that check.
        if (e.Data.Uris is null)
        {
            e.SetDropDescription("Unknown Language {0}");
            return;
        }

        e.SetDropDescription("Open Project {0}");
    }

    public static void OpenFromDragArgs(RCE rce, DragEventArgs e)
    {
        // Repeats the checks of IsProjectUri and takes the first matching server, so a drop that
        // fails them does nothing and reports no error.
        if (e.Data.Uris is [var uri, ..] && uri is not null
            && RhinoCode.StorageSites.TryCreateStorage(uri, out var storage))
        {

            var server = RhinoCode.ProjectServers.WhereReads(storage)
                .FirstOrDefault();
            if (server is not null)
            {
                // Going through the registered command instance sends the project down the
                // ProjectOpenArgs branch of ExecuteWith, which waits for the language before
                // opening.
                var command = rce.ActiveCommands.Find<ProjectOpenCommand>();
                try
                {
                    var project = server.CreateProject(storage);

                    var args = new ProjectOpenArgs(project);
                    command.Execute(args);

                }
                catch (Exception ex)
                {
                    // Failures from creating the project or starting the command are logged with
                    // their details and shown to the user as a short notice.
                    RhinoCode.Logger.Error($"Error opening drag-dropped project | {ex}");
                    rce.NotifyError("Error Opening Project");
                }
            }
        }
    }

    /// <summary>
    /// Opens a storage context on the chosen site and loads a storage that matches the server's
    /// filters, then builds and opens a project from it. A null storage ends the method quietly.
    /// The inner handler reports failures while creating or opening the project, and the outer one
    /// reports failures while opening the site or loading, so the notice names the stage that
    /// failed.
    /// </summary>
    private static async Task CreateAndOpenProject(RCE rce, IProjectServer server, IStorageSite site)
    {
        try
        {
            using (var storageContext = site.Open(rce, ThemeRegistry.StorageSiteTheme))
            {
                var storage = storageContext.Load(server.StorageFilters,
                    Localization.LocalizeString("Open Project", "Save Project dialog text"));
                if (storage is not null)
                {
                    try
                    {
                        var project = server.CreateProject(storage);
                        await rce.WaitLanguageReadyAsync(project);
                        OpenProject(rce, project);
                    }
                    catch (Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error creating project | {ex}");
                        rce.NotifyError(Localization.LocalizeString("Error creating project", "Editor error message creating project"));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            RhinoCode.Logger.Error($"Error loading project | {ex}");
            rce.NotifyError(Localization.LocalizeString("Error loading project", "Editor error message loading project"));
        }
    }

    // ====================================================
    // Inputs
    // ====================================================

    ProjectOpenArgs? ICommandWithArgs<ProjectOpenArgs>.Arguments { get; set; }
    public void Execute(ProjectOpenArgs args)
    {
        using (new ArgsProvider<ProjectOpenArgs>(this, args))
        {
            Execute();
        }
    }

    ProjectServerCommandArgs? ICommandWithArgs<ProjectServerCommandArgs>.Arguments { get; set; }
    public void Execute(ProjectServerCommandArgs args)
    {
        using (new ArgsProvider<ProjectServerCommandArgs>(this, args))
        {
            Execute();
        }
    }

    public ProjectOpenCommand()
    {
        Title = Localization.LocalizeString("Open Project", "Name of command to open project");
        Description = Localization.LocalizeString("Open existing project", "Open project command description");
    }

    /// <summary>
    /// The arguments decide the path. A ready project opens directly. A server alone skips server
    /// selection and asks only for a site. With neither, the user picks a server and then a site
    /// whose dialog title names it; for example, a server named X gives "Open Project (X)".
    /// Declining any selection ends the command.
    /// </summary>
    public override async Task ExecuteWith(RCE rce)
    {
        if (ProjectOpenArgs.TryGetProject(this, out var project))
        {
            await rce.WaitLanguageReadyAsync(project);
            OpenProject(rce, project);
        }
        else if (ProjectServerCommandArgs.TryGetPlatform(this, out var server))
        {
            var site = await rce.SelectStorageSiteWhereCanOpenAsync<Form>();
            if (site is not null)
            {
                await CreateAndOpenProject(rce, server, site);
            }
        }
        else
        {
            var selected = await rce.SelectProjectServerAsync();
            if (selected is not null)
            {
                var title = string.Format(
                    Localization.LocalizeString("Open Project ({0})", "Save Project dialog text with project platform id number"),
                    selected.Id.Name);
                var site = await rce.SelectStorageSiteWhereCanOpenAsync<Form>(title);
                if (site is not null)
                {
                    await CreateAndOpenProject(rce, selected, site);
                }
            }
        }
    }
}
