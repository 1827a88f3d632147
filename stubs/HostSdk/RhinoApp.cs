// Stands in for the host SDK's application object: its command line is the standard output.
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    // The prompt the command line shows, and the message shown in its place.
    static string s_command_prompt = string.Empty;
    static string s_command_prompt_message = string.Empty;

    public static void SetCommandPrompt(string prompt)
    {
      s_command_prompt = prompt;
    }

    public static void SetCommandPromptMessage(string message)
    {
      s_command_prompt_message = message;
    }

    /// <summary>Writes a line to the host's command line.</summary>
    public static void WriteLine(string message)
    {
      Console.Out.WriteLine(message);
    }
  }
}
