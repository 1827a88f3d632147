/*
 * Toggles the console's breakpoints tray. It is enabled only past the idle stage and only when the
 * active code's language can trace.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Interface;
using rl = Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("rhinocode.editor.showBreakpointsTray", null, Keys.None, true, false)]
internal class ShowDebuggerBreakpointsTray : ConsoleTrayToggleCommand
{
    public ShowDebuggerBreakpointsTray() : base(ConsoleTray.Breakpoints)
    {
        Title = rl.LocalizeString("Show Breakpoints Tray", 140);
        Description = rl.LocalizeString("Show breakpoints tray", 141);
    }

    public override void UpdateState(RCE rce)
    {
        var stateState = rce.ActiveState.CurrentState;
        // Relies on the order of the state enum: every state whose value is at or below Idling
        // disables the command.
        if (stateState <= RCEState.State.Idling)
        {
            Enabled = false;
            return;
        }

        // The property pattern fails, and so disables the command, when ActiveCode, Code or
        // Language is null or CanTrace is false.
        Enabled = rce.ActiveState.ActiveCode?.Code is { Language.Capabilities.CanTrace: true };
    }
}
