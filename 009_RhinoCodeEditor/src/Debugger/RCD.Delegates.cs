/*
 * Declares the callback signatures for breakpoint selection, debug requests, stack frame selection
 * and plain notifications. It also declares RCDState, whose Paused and Stopped values gate the
 * debugger commands.
 */
namespace RhinoCodeEditor.Debugger
{
  using System.Text.Json;
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino.Runtime.Code.Execution.Debugging;
  using Utilities;
  using Resources;
  using Rhino.Runtime.Code;
  using Rhino.Runtime.Code.Execution;
  using Rhino.Runtime.Code.Languages;
  using TabControl = Eto.Forms.TabControl;
  using Panel = Eto.Forms.Panel;
  using Rhino.UI;

  delegate void RCDBreakpointSelectedHandler(DebugBreakpoint breakpoint);
  delegate void RCDDebugRequestedHandler(Rhino.Runtime.Code.Code code);
  delegate void RCDEventHandler();
  delegate void RCDStackFrameSelectedHandler(ExecThread thread, ExecFrame frame);

  enum RCDState
  {
    Started,
    Paused,
    Stopped
  }
}
