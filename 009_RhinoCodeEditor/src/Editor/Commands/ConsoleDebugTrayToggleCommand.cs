/*
 * Makes a console tray toggle that also refreshes when debugger breakpoints change; while code is
 * being debugged it is always enabled, otherwise it keeps the base rules.
 */
using Eto.Forms;

namespace RhinoCodeEditor.Editor.Commands;

using Panels;

internal abstract class ConsoleDebugTrayToggleCommand(ConsoleTray tray) 
    : ConsoleTrayToggleCommand(tray)
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.ActiveConsoleChanged 
        | StateScope.PreviewChanged | StateScope.CodeDebuggerBreakpointsChange;

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        
        if (rce.ActiveState.CurrentState == EditorState.DebuggingCode)
        {
            Enabled = true;
        }
        else
        {
            // Outside debugging, also needs active code that can be debugged; with no active code
            // the result is false.
            Enabled &= rce.ActiveState.ActiveCode?.Code.CanDebug ?? false;
        }
    }
}
