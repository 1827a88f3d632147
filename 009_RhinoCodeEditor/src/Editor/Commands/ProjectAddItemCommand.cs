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
/// The project, the folder the script is added at, and the script's language.
/// </summary>
readonly struct ProjectAddItemCommandArgs
{
    public IProject Project { get; }
    public ProjectPath Path { get; }
    public LanguageIdentity LanguageId { get; }

    public ProjectAddItemCommandArgs(IProject project, ProjectPath path, LanguageIdentity identity)
    {
        Project = project;
        Path = path;
        LanguageId = identity;
    }
}

/// <summary>
/// Adds a script file the user picks, at the site of the given project folder, to the project as a
/// code of the given language.
/// </summary>
[CommandId("editor.projectAddItem", Keys.None, true, false)]
internal sealed class ProjectAddItemCommand : WithProjectCommand, ICommandWithArgs<ProjectAddItemCommandArgs>
{
    ProjectAddItemCommandArgs? ICommandWithArgs<ProjectAddItemCommandArgs>.Arguments { get; set; }

    public void Execute(ProjectAddItemCommandArgs args)
    {
        using (new ArgsProvider<ProjectAddItemCommandArgs>(this, args))
        {
            Execute();
        }
    }

    public ProjectAddItemCommand()
    {
        Title = Localization.LocalizeString("Add Project Script", "Name of command to add project script");
        Description = Localization.LocalizeString("Add script to project", "Add project script command description");
    }

    /// <summary>
    /// Runs only with arguments (the tray's add menu); cancelling the site or file choice adds nothing.
    /// </summary>
    public override async Task ExecuteWith(RCE rce)
    {
        if (((ICommandWithArgs<ProjectAddItemCommandArgs>)this).Arguments is not { } args)
        {
            return;
        }

        await rce.WaitLanguageReadyAsync(args.LanguageId);
        if (RhinoCode.Languages.QueryLatest(args.LanguageId) is not { } language)
        {
            rce.NotifyMissingLanguage(args.LanguageId);
            return;
        }

        var prompt = string.Format(Localization.LocalizeString("Add {0} Script", "Add project script dialog text with language name"), args.LanguageId.GetTitle());
        var site = await rce.SelectStorageSiteOfUriAsync(args.Path.Uri, prompt);
        if (site is null)
        {
            return;
        }

        try
        {
            using var context = site.Open(rce, ThemeRegistry.StorageSiteTheme);
            if (context.Load(prompt) is { } storage)
            {
                // The code is kept by its file, so only its uri and title go into the project.
                var code = language.CreateCode();
                code.Uri = storage.Uri;
                code.Title = storage.Uri.GetEndpointTitle();
                args.Project.Add(code);
            }
        }
        catch (Exception ex)
        {
            RhinoCode.Logger.Error($"Error adding project item | {ex}");
            rce.NotifyError(Localization.LocalizeString("Error adding project item", "Editor error add project item"));
        }
    }
}
