/*
 * Two commands that open a separate debugger or profiler window for the editor's owner and focus
 * it on the active code's id. Each does nothing when there is no active code. Each is enabled only
 * while editing or while in its own matching session state (debugging or profiling), and only when
 * a code is active.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Debugger;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Profiler;
using Rhino.Runtime.Code;
using rl = Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

[DeactivatedCommand]
[CommandId("rhinocode.editor.openDebugger")]
internal class CodeOpenDebuggerCommand : BaseCommand
{
    public CodeOpenDebuggerCommand()
    {
        Title = rl.LocalizeString("Open Debugger", 262);
        Description = rl.LocalizeString("Open debugger window", 263);
    }

    public override async Task ExecuteWith(RCE rce)
    {
        // The null-conditional yields null when no code is active, which skips both calls.
        var code = rce.ActiveState.ActiveCode?.Code;
        if (code is not null)
        {
            RCD.Open(rce.Owner);
            RCD.Focus(rce.Owner, code.Id);
        }
    }

    public override void UpdateState(RCE rce)
    {
        var stateState = rce.ActiveState.CurrentState;
        // Every state other than these two disables the command, whether or not a code is active.
        if (stateState == EditorState.EditingCode ||
            stateState == EditorState.DebuggingCode)
        {
            Enabled = rce.ActiveState.ActiveCode != null;
            return;
        }
        Enabled = false;
    }
}

[DeactivatedCommand]
[CommandId("rhinocode.editor.openProfiler")]
internal class CodeOpenProfilerCommand : BaseCommand
{
    public CodeOpenProfilerCommand()
    {
        Title = rl.LocalizeString("Open Profiler", 264);
        Description = rl.LocalizeString("Open profiler window", 265);
    }

    public override async Task ExecuteWith(RCE rce)
    {
        var code = rce.ActiveState.ActiveCode?.Code;
        if (code is not null)
        {
            RCP.Open(rce.Owner);
            RCP.Focus(rce.Owner, code.Id);
        }
    }

    public override void UpdateState(RCE rce)
    {
        var stateState = rce.ActiveState.CurrentState;
        // Mirrors the debugger rule, with profiling as the second allowed state.
        if (stateState == EditorState.EditingCode ||
            stateState == EditorState.ProfilingCode)
        {
            Enabled = rce.ActiveState.ActiveCode != null;
            return;
        }
        Enabled = false;
    }
}
