// Stands in for the host SDK's RhinoApp.RunScript: a script's lines are the next command-line input.
namespace Rhino
{
  public static partial class RhinoApp
  {
    /// <summary>Queues the script as command-line input: its lines answer the prompts waiting, else run as commands on the host's command line.</summary>
    public static bool RunScript(string script, bool echo)
    {
      Input.CommandLineInput.Queue(script ?? string.Empty);
      return true;
    }
  }
}
