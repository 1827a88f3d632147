/*
 * Commands change with its id and a flag telling whether commands changed.
 */
namespace RhinoCodeEditor.Editor;

interface ICommandsChange : IPropertyChange<CommandsScope>
{
  Guid Id { get; }
  bool CommandsChanged { get; }
}
