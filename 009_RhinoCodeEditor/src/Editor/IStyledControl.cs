/*
 * Control that restyles itself from an RCE within its style scope.
 */
namespace RhinoCodeEditor.Editor;

interface IStyledControl
{
  StyleScope StyleScope { get; }
  void UpdateStyle(RCE rce);
}
