/*
 * Control that updates from an RCE's state within its state scope.
 */
namespace RhinoCodeEditor.Editor;

interface IStatedControl
{
  StateScope StateScope { get; }
  void UpdateState(RCE rce);
}
