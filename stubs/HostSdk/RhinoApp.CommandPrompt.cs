// Stands in for the host SDK's command-line prompt as a property.
namespace Rhino
{
  public static partial class RhinoApp
  {
    public static string CommandPrompt
    {
      get { return s_command_prompt; }
      set { SetCommandPrompt(value ?? string.Empty); }
    }
  }
}
