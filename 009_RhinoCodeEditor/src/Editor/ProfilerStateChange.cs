/*
 * How a code's profiler state changed: none, started, changed, stopped or reset.
 */
namespace RhinoCodeEditor.Editor;

enum ProfilerStateChange
{
  NoChange,
  Started,
  Changed,
  Stopped,
  Reset
}
