// Stands in for the host SDK's command base class: the host makes one instance of each subclass and runs it by name.
namespace Rhino.Commands
{
  public abstract class Command
  {
    /// <summary>The name typed on the host's command line.</summary>
    public abstract string EnglishName { get; }

    /// <summary>The help page of the command, when it has one.</summary>
    protected virtual string CommandContextHelpUrl => null;

    /// <summary>Called by the host when the command is run.</summary>
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
  }
}
