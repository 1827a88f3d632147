namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Sets a command's arguments until disposed, so an Execute inside the using block sees them.
/// </summary>
sealed class ArgsProvider<TArgType> : IDisposable where TArgType : struct
{
  private readonly ICommandWithArgs<TArgType> _command;

  public ArgsProvider(ICommandWithArgs<TArgType> command, TArgType args)
  {
    _command = command;
    _command.Arguments = args;
  }

  public void Dispose() => _command.Arguments = null;
}
