using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Themes;
using Rhino.UI;
using System;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// The project and the language of the library to add.
/// </summary>
readonly struct ProjectAddLibraryCommandArgs
{
    public IProject Project { get; }
    public LanguageIdentity LanguageId { get; }

    public ProjectAddLibraryCommandArgs(IProject project, LanguageIdentity identity)
    {
        Project = project;
        LanguageId = identity;
    }
}

/// <summary>
/// Adds a folder the user picks to the project as a library of the given language.
/// </summary>
[CommandId("editor.projectAddLibrary", Keys.None, true, false)]
internal sealed class ProjectAddLibraryCommand : WithProjectCommand, ICommandWithArgs<ProjectAddLibraryCommandArgs>
{
    ProjectAddLibraryCommandArgs? ICommandWithArgs<ProjectAddLibraryCommandArgs>.Arguments { get; set; }

    public void Execute(ProjectAddLibraryCommandArgs args)
    {
        using (new ArgsProvider<ProjectAddLibraryCommandArgs>(this, args))
        {
            Execute();
        }
    }

    public ProjectAddLibraryCommand()
    {
        Title = Localization.LocalizeString("Add Project Library", "Name of command to add project library");
        Description = Localization.LocalizeString("Add library to project", "Add project library command description");
    }

    /// <summary>
    /// Runs only with arguments (the tray's libraries menu); cancelling the site or folder choice
    /// adds nothing.
    /// </summary>
    public override async Task ExecuteWith(RCE rce)
    {
        if (((ICommandWithArgs<ProjectAddLibraryCommandArgs>)this).Arguments is not { } args)
        {
            return;
        }

        await rce.WaitLanguageReadyAsync(args.LanguageId);
        if (RhinoCode.Languages.QueryLatest(args.LanguageId) is not { } language)
        {
            rce.NotifyMissingLanguage(args.LanguageId);
            return;
        }

        var prompt = string.Format(Localization.LocalizeString("Add {0} Library", "Add project library dialog text with language name"), args.LanguageId.GetTitle());
        var site = await rce.SelectStorageSiteWhereCanOpenAsync<Form>(prompt);
        if (site is null)
        {
            return;
        }

        try
        {
            using var context = site.Open(rce, ThemeRegistry.StorageSiteTheme);
            if (context.GetPath(prompt) is { } folder)
            {
                // A language that keeps no libraries in folders throws here, and the error is shown.
                args.Project.Libraries.Add(language.CreateLibrary(folder));
            }
        }
        catch (Exception ex)
        {
            RhinoCode.Logger.Error($"Error adding project library | {ex}");
            rce.NotifyError(Localization.LocalizeString("Error adding project library", "Editor error add project library"));
        }
    }
}
