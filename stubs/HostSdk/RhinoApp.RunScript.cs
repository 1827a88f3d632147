// Stands in for the host SDK's RhinoApp.RunScript: a script's lines are the next command-line input.
namespace Rhino
{
  public static partial class RhinoApp
  {
    /// <summary>Queues the script for the command line; its lines answer the next prompts.</summary>
    public static bool RunScript(string script, bool echo)
    {
      Input.CommandLineInput.Queue(script ?? string.Empty);
      return true;
    }
  }
}
