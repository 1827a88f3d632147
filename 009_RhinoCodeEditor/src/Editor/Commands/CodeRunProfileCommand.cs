/*
 * Profiles the active script from the editor. It builds a profiling context for the active code
 * and restores the code, then either hands off to a bound command or profiles directly,
 * synchronously or asynchronously as the context reports. Errors are logged and shown to the user
 * as a notification instead of being thrown. UpdateState keeps the command enabled only when the
 * code can profile, and picks the sync or async title and tooltip from the script's exec specs.
 */
using System.ComponentModel;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Collections;
using Rhino.Runtime.Code.Execution;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Controls.Dialogs;

using static Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

[DeactivatedCommand]
[CommandId("editor.profileCode", null, Keys.Control | Keys.Shift | Keys.R)]
sealed class CodeRunProfileCommand : WithCodeExecutableCommand
{
    /// <summary>
    /// UpdateState reads the code text and the profiler capability, so those scopes are combined
    /// with AnyEditor.
    /// </summary>
    public override StateScope StateScope { get; protected set; } = StateScope.AnyEditor
        | StateScope.CodeTextChange
        | StateScope.CodeProfilerChange;

    readonly string _title = LocalizeString("Profile", 31);
    readonly string _description = LocalizeString("Profile active script", 32);

    readonly string _titleAsync = LocalizeString("Profile (Async)", 33);
    readonly string _descriptionAsync = LocalizeString("Profile active script asynchronously", 34);
    
    public CodeRunProfileCommand()
    {
        Title = _title;
        Description = _description;
    }

    public override async Task ExecuteWith(RCE rce)
    {
        var state = rce.ActiveState.ActiveCode;

        if(state is null)
            return;

        try
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // The context is disposed when the try block ends, on every return path below.
            using var ctx = ProfileStateCodeContext.CreateContext(rce, state);
#pragma warning restore CS0618 // Type or member is obsolete

            if (!ctx.Code.Profiler.Queries.Any())
                return;

            // A false restore ends the command silently, without an error notification.
            if(!await ctx.RestoreCodeAsync(HasBoundCommand))
                return;

            // Invoke bound command if profiler result needed
            // or profile directly the active code
            if (HasBoundCommand)
            {
                // A failure in the bound command is caught here with its own message id, so it
                // never reaches the outer handler.
                try
                {
                    // since this is an async call we can not wait for it to return.
                    BoundCommand.ExecuteWithArgs(rce, new CommandArgs());
                }
                catch (Exception ie)
                {
                    RhinoCode.Logger.Error($"Error profiling code on bound command | {ie}");
                    rce.NotifyError(LocalizeString("Error profiling script", 307));
                }                
            }
            else
            {
                if (ctx.IsAsync)
                    await ctx.ProfileCodeAsync();
                else
                    ctx.ProfileCode();
            }
        }
        catch(Exception e)
        {
            RhinoCode.Logger.Error($"Error profiling code | {e}");
            rce.NotifyError(LocalizeString("Error profiling script", 306));
        }
    }
    
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        var state = rce.ActiveState.ActiveCode;
        if (state?.Code is { } code)
        {
            // The &= means a disabled result from base.UpdateState is never turned back on here.
            Enabled &= code.CanProfile;
            
            // Exec specs without an async flag count as synchronous.
            if (code.Text.GetExecSpecs().GetAsyncOrDefault(false))
            {
                Title = _titleAsync;
                ToolTip = _descriptionAsync;
            }
            else
            {
                Title = _title;
                ToolTip = _description;
            }
        }
    }
}
