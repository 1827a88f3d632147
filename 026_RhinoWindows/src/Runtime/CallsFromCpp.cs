using Rhino.Runtime;
using Rhino.UI;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// Named callbacks the native core calls into the Windows layer.
  /// </summary>
  static class CallsFromCpp
  {
    /// <summary>
    /// True once the native core has finished starting.
    /// </summary>
    public static bool RhinoIsInitialized { get; private set; }

    public static void RhinoInitializationComplete(object sender, NamedParametersEventArgs args)
    {
      RhinoIsInitialized = true;
    }

    /// <summary>
    /// Shows the message ("message", "title", "yesno" for Yes/No buttons, "error" for the error icon)
    /// and answers "result": true for OK or Yes.
    /// </summary>
    public static void ShowMessageBox(object sender, NamedParametersEventArgs args)
    {
      args.TryGetString("message", out string message);
      args.TryGetString("title", out string title);
      args.TryGetBool("yesno", out bool yesNo);
      args.TryGetBool("error", out bool error);
      var result = Dialogs.ShowMessage(message ?? "", title ?? "", yesNo ? ShowMessageButton.YesNo : ShowMessageButton.OK, error ? ShowMessageIcon.Error : ShowMessageIcon.Information);
      args.Set("result", result == ShowMessageResult.OK || result == ShowMessageResult.Yes);
    }
  }
}
