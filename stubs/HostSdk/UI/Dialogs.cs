// Stands in for the host SDK's dialogs: with no screen, a message box is written to the command line and answered OK.
namespace Rhino.UI
{
  public enum ShowMessageButton { OK, YesNo }

  public enum ShowMessageIcon { Error, Information }

  public enum ShowMessageResult { OK, Yes }

  public static partial class Dialogs
  {
    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
      RhinoApp.WriteLine(title + ": " + message);
      return ShowMessageResult.OK;
    }
  }
}
