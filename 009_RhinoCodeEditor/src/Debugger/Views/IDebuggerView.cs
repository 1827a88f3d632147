/*
 * Contract for a debugger panel. It views code through debug controls, follows a session's start,
 * updates and stop, can be cleared, reports an item count and raises SelectionChanged.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution.Debugging;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Debugger.Views;

interface IDebuggerView 
{
  event EventHandler<EventArgs> SelectionChanged; 
  int Count { get; }
  void View(Code code, IDebugControls controls);
  void OnDebugStarted(Code code, IDebugControls controls);
  void OnDebugUpdated(Code code, IDebugControls controls);
  void OnDebugStopped(Code code, IDebugControls controls);
  void Clear();

}
