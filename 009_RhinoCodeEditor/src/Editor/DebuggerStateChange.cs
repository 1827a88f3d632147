/*
 * How a code's debugger state changed, from no change through reset.
 */
namespace RhinoCodeEditor.Editor;

enum DebuggerStateChange
{
  NoChange,
  Attached,
  Changed,
  Paused,
  Detached,
  Reset,
}
