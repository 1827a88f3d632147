/*
 * Runs a code item of the active project, named by CodeIdArgs or taken from the browser selection,
 * once its language is ready.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Contexts;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels.Browsers.ProjectTree.Items;
using RhinoCodeEditor.Editor.Panels.Toolbar;
using Rhino.UI;
using System;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.projectRunItem", Eto.Forms.Keys.None, true, false)]
internal sealed class ProjectRunItemCommand : WithProjectCommand, ICommandWithArgs<CodeIdArgs>
{
    CodeIdArgs? ICommandWithArgs<CodeIdArgs>.Arguments { get; set; }

    public override StateScope StateScope { get; protected set; }
        = StateScope.CurrentStateChange | StateScope.ActiveProjectChange | StateScope.BrowserSelectionChanged;

    public void Execute(CodeIdArgs args)
    {
        using (new ArgsProvider<CodeIdArgs>(this, args))
        {
            Execute();
        }
    }

    public ProjectRunItemCommand()
    {
        Title = Localization.LocalizeString("Run Project Item", "Name of command to run selected project item");
        Description = Localization.LocalizeString("Run selected project item", "Run project item command description");
    }

    public override async Task ExecuteWith(RCE rce)
    {
        if (!rce.ActiveState.HasProject)
        {
            return;
        }

        ICode? code = null;
        // The arguments apply only when the browser yields a project; otherwise the selected code
        // is used. If FindCode gives null for the id, nothing runs.
        if (((ICommandWithArgs<CodeIdArgs>)this).Arguments is CodeIdArgs args && rce.Browser.Project.TryGetLibrary(out IProject? project))
        {
            code = project.FindCode(args.TargetCodeId);
        }
        else if (rce.Browser.Project.TryGetSelectedCode(out ProjectCode? projectCode))
        {
            code = projectCode;
        }

        if (code is null)
        {
            return;
        }

        // Running waits for the language, so CodeRunCommand.RunCode receives a ready item.
        await rce.WaitLanguageReadyAsync(code);
        await CodeRunCommand.RunCode(rce, code);
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Enablement follows the browser selection alone; CodeIdArgs plays no part in it.
        Enabled &= rce.Browser.Project.HasSelectedCode;
    }
}
