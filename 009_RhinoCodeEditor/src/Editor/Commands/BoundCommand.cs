using RhinoCodeEditor.Commands;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// A command a host binds to one of the editor's command ids; it runs in place of the editor's
/// own command.
/// </summary>
abstract class BoundCommand : BaseCommand
{
  public abstract Task ExecuteWithArgs(RCE rce, CommandArgs args);

  public override Task ExecuteWith(RCE rce) => ExecuteWithArgs(rce, new CommandArgs());
}
