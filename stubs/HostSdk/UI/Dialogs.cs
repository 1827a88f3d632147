// Stands in for the host SDK's dialogs: with no screen, a message box is written to the command line and answered OK; a Yes/No one is answered by the next command-line line.
namespace Rhino.UI
{
  public enum ShowMessageButton { OK, YesNo }

  public enum ShowMessageIcon { Error, Information }

  public enum ShowMessageResult { OK, Yes, No, Cancel }

  public static partial class Dialogs
  {
    /// <summary>An OK box is written and answered OK. A Yes/No box asks on the command line: Yes (or Y) for Yes, any other line No; Cancel when input ends.</summary>
    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
      string text = string.IsNullOrEmpty(title) ? message : title + ": " + message;
      if (buttons == ShowMessageButton.OK)
      {
        RhinoApp.WriteLine(text);
        return ShowMessageResult.OK;
      }
      string line = Input.CommandLineInput.ReadLine(text + " (Yes No)");
      if (line == null)
        return ShowMessageResult.Cancel;
      return line.Length > 0 && "yes".StartsWith(line, System.StringComparison.OrdinalIgnoreCase) ? ShowMessageResult.Yes : ShowMessageResult.No;
    }
  }
}
