/*
 * Control that refreshes its commands from an RCE within its commands scope.
 */
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor;

interface ICommandsControl
{
  CommandsScope CommandScope { get; }
  void UpdateCommands(RCE rce);
}
