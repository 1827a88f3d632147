using Eto.Drawing;

using Rhino.UI;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.toggleBreakpointsTray")]
  sealed class ToggleDebuggerBreakpointsTrayCommand : ConsoleTrayToggleCommand
  {
    public ToggleDebuggerBreakpointsTrayCommand()
      : base(ConsoleTray.Breakpoints)
    {
      Title = "Toggle Breakpoints Tray".Localize();
      Description = "Toggle breakpoints tray".Localize();
    }
    
    /// <summary>
    /// The base state is computed first, then overridden entirely by the editor state below.
    /// </summary>
    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);

      switch (rce.ActiveState.CurrentState)
      {
        // No code is ready in these states, so the tray cannot be toggled (the states before
        // editing, as the editor state names them).
        case EditorState.Initializing:
        case EditorState.Idling:
          Enabled = false;
          break;
        default:
          // Enabled only for code whose language can trace; null active code disables it.
          this.Enabled = rce.ActiveState.ActiveCode?.Code is { } code
            && code.Language.Capabilities.CanTrace;
          break;
      }
    }
  }
}
