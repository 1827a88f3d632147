/*
 * Control that reapplies options from an RCE within its options scope.
 */
namespace RhinoCodeEditor.Editor;

interface IOptionsControl
{
  OptionsScope OptionsScope { get; }
  void UpdateOptions(RCE rce);
}
