using System;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// Tells the user that a settings file keeps failing to save.
  /// </summary>
  static class SettingsWriteErrorPanel
  {
    public static void ShowErrorDialog(string fileName, int successCount, int failureCount, Exception exception, bool modal)
    {
      var message = $"Settings could not be saved to \"{fileName}\": {failureCount} of {successCount + failureCount} attempts failed.";
      if (exception != null)
        message += "\n" + exception.Message;
      Rhino.UI.Dialogs.ShowMessage(message, "Settings write error", Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Error);
    }
  }
}
