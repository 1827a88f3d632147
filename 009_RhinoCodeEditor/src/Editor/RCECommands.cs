/*
 * Builds the editor's command table once by reflection and then serves as the one place where
 * commands are looked up, run, attached, detached and bound to host commands. Every change to the
 * table or its bindings sets the one CommandsChange flag before Trigger, so CurrentChange already
 * reports it when Trigger runs. An attached command holds a reference to the editor; the table
 * clears that reference on replace, detach and dispose.
 */
using System.Reflection;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor
{
  /// <summary>
  /// The editor's command registry. It creates one instance of every command class marked with a
  /// CommandId, keyed by id, and attaches each to the editor. A host may bind its own command to
  /// an id; the editor's command then runs the bound one.
  /// </summary>
  internal sealed class RCECommands : BaseProperty<CommandsScope, ICommandsChange>, ICommands
  {
    private readonly RCE _rce;
    /// <summary>
    /// Keyed by command ID, so the table holds at most one command per id.
    /// </summary>
    private readonly Dictionary<string, BaseCommand> _commands = new Dictionary<string, BaseCommand>();
    private readonly CommandsChange _change = new CommandsChange();

    public RCECommands(RCE rce)
    {
      _rce = rce;

      foreach (var type in typeof(RCECommands).Assembly.GetTypes())
      {
        // Skips any type that cannot be created or is not a command. The attribute must sit on the
        // type itself because inherit is false, and a public parameterless constructor must exist,
        // so a command class with only constructor arguments is never registered.
        if (type.IsAbstract
            || !typeof(BaseCommand).IsAssignableFrom(type)
            || type.GetCustomAttribute<CommandIdAttribute>(false) is null
            || type.GetConstructor(Type.EmptyTypes) is null)
          continue;

        // Attach is used, so a later type with the same ID replaces an earlier one, and each
        // attach also marks the change and triggers.
        Attach((BaseCommand)Activator.CreateInstance(type));
      }
    }

    public override ICommandsChange CurrentChange => _change;

    /// <summary>
    /// Results are copied to arrays, so callers may attach or detach commands while looping over
    /// them.
    /// </summary>
    public IEnumerable<BaseCommand> Query<TCommand>() where TCommand : BaseCommand =>
      _commands.Values.OfType<TCommand>().ToArray();

    /// <summary>
    /// A command counts as active when it is neither locked nor disabled.
    /// </summary>
    public IEnumerable<BaseCommand> QueryActive<TCommand>() where TCommand : BaseCommand =>
      _commands.Values.OfType<TCommand>().Where(c => !c.IsLocked && c.Enabled).ToArray();

    public TCommand Find<TCommand>() where TCommand : BaseCommand =>
      _commands.Values.OfType<TCommand>().FirstOrDefault();

    /// <summary>
    /// The null check keeps the dictionary from being asked for a null key; a null or unknown id
    /// gives null.
    /// </summary>
    public BaseCommand Find(string commandId) =>
      commandId is not null && _commands.TryGetValue(commandId, out var command) ? command : null;

    public Task Execute<TCommand>() where TCommand : BaseCommand => Execute(Find<TCommand>());

    public Task Execute(string commandId) => Execute(Find(commandId));

    /// <summary>
    /// A disabled or unknown command does nothing.
    /// </summary>
    public Task Execute(BaseCommand command)
    {
      if (command is null || !command.Enabled)
        return Task.CompletedTask;

      // A bound host command runs in place of this one unless the command handles its binding
      // itself; the Enabled check above still applies to this command.
      if (command.HasBoundCommand && !command.HandlesBoundCommand)
        return command.BoundCommand.ExecuteWith(_rce);

      return command.ExecuteWith(_rce);
    }

    /// <summary>
    /// A command attached under an id already taken replaces the earlier one.
    /// </summary>
    public void Attach(BaseCommand command)
    {
      // Only a different instance under the same ID is released, so attaching the same instance
      // again keeps its editor.
      if (_commands.TryGetValue(command.ID, out var old) && !ReferenceEquals(old, command))
        old.Editor = null;

      command.Editor = _rce;
      _commands[command.ID] = command;
      _change.CommandsChanged = true;
      Trigger();
    }

    public void Detach(BaseCommand command)
    {
      // Removes the command only when this exact instance is the one held, so detaching a command
      // that was replaced leaves its successor in place.
      if (_commands.TryGetValue(command.ID, out var attached) && ReferenceEquals(attached, command))
      {
        _commands.Remove(command.ID);
        command.Editor = null;
        _change.CommandsChanged = true;
        Trigger();
      }
    }

    public void BindCommand(string commandId, BoundCommand boundCommand)
    {
      // An unknown id leaves the bound command unused and triggers nothing.
      if (Find(commandId) is BaseCommand command)
      {
        boundCommand.Editor = _rce;
        command.BoundCommand = boundCommand;
        // as on each state change, the command takes its bound command's state (see RCE.UpdateState)
        if (!command.IsLocked && !command.HandlesBoundCommand)
        {
          // Refreshes the bound command's state first, so the Enabled value copied below is
          // current; a locked command keeps its own Enabled value.
          boundCommand.UpdateState(_rce);
          command.Enabled = boundCommand.Enabled;
        }
        _change.CommandsChanged = true;
        Trigger();
      }
    }

    public void UnbindCommand(string commandId)
    {
      // Triggers only when a binding was present.
      if (Find(commandId) is BaseCommand command && command.HasBoundCommand)
      {
        command.BoundCommand = null;
        _change.CommandsChanged = true;
        Trigger();
      }
    }

    public void ClearBindings()
    {
      // Marks the change and triggers even when no command had a binding.
      foreach (var command in _commands.Values.Where(c => c.HasBoundCommand))
        command.BoundCommand = null;

      _change.CommandsChanged = true;
      Trigger();
    }

    /// <summary>
    /// Enumerates a copy, so the table may change during a loop.
    /// </summary>
    public IEnumerator<BaseCommand> GetEnumerator() => _commands.Values.ToList().GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    protected override void Dispose(bool disposing)
    {
      // Releases each command's editor reference before the table is emptied.
      foreach (var command in _commands.Values)
        command.Editor = null;

      _commands.Clear();
    }

    private sealed class CommandsChange : PropertyChange<CommandsScope>, ICommandsChange
    {
      public override CommandsScope Scope { get; protected set; }

      public bool CommandsChanged
      {
        get => Scope.HasFlag(CommandsScope.Any);
        // Writing false clears every flag, not only Any; SetScope adds flags on top of those
        // already set.
        set => Scope = value ? CommandsScope.Any : CommandsScope.None;
      }

      public override void SetScope(CommandsScope scope) => Scope |= scope;

      /// <summary>
      /// Starts a new change id and clears the scope, so CommandsChanged reads false until the next
      /// change.
      /// </summary>
      public override void Reset()
      {
        base.Reset();
        Scope = CommandsScope.None;
      }
    }
  }
}
