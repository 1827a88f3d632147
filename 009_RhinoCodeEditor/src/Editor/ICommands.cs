/*
 * Command registry that is also an observable property with a commands scope. It enumerates
 * commands, queries active or all commands of a type, finds a command by type or id, and executes
 * one by type, id or instance. Commands are attached and detached, and bound commands can be bound
 * to or unbound from ids, or all cleared.
 */
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor;

interface ICommands : IProperty<CommandsScope, ICommandsChange>, IEnumerable<BaseCommand>
{
  IEnumerable<BaseCommand> QueryActive<TCommand>() where TCommand : BaseCommand;
  IEnumerable<BaseCommand> Query<TCommand>() where TCommand : BaseCommand;

  TCommand Find<TCommand>() where TCommand : BaseCommand;
  BaseCommand Find(string commandId);

  Task Execute<TCommand>() where TCommand : BaseCommand;
  Task Execute(string commandId);
  Task Execute(BaseCommand command);

  void Attach(BaseCommand command);
  void Detach(BaseCommand command);

  void BindCommand(string commandId, BoundCommand boundCommand);
  void UnbindCommand(string commandId);
  void ClearBindings();
}
