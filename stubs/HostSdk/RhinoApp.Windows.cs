// Stands in for the host SDK's application object as the Windows layer and the splash read it: version, main window, UI thread, and the licence state (no licence here: unlicensed).
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    /// <summary>The version of the host SDK assembly.</summary>
    public static Version Version => typeof(RhinoApp).Assembly.GetName().Version;

    /// <summary>The build date; a developer build has none.</summary>
    public static DateTime BuildDate => DateTime.MinValue;

    /// <summary>The handle of the host's main window: the first open Windows Forms window, else zero.</summary>
    public static IntPtr MainWindowHandle()
    {
      var forms = System.Windows.Forms.Application.OpenForms;
      return forms.Count > 0 && forms[0].IsHandleCreated ? forms[0].Handle : IntPtr.Zero;
    }

    /// <summary>Runs the method on the main window's thread, queued; with no main window, at once.</summary>
    public static void InvokeOnUiThread(Delegate method, params object[] args)
    {
      var forms = System.Windows.Forms.Application.OpenForms;
      if (forms.Count > 0 && forms[0].IsHandleCreated && forms[0].InvokeRequired)
        forms[0].BeginInvoke(method, args);
      else
        method.DynamicInvoke(args);
    }

    /// <summary>Lets the calling thread's window messages run. A thread inside Application.Run (the splash's) leaves them to
    /// that loop: Mono's DoEvents takes the quit message a closing main form posts, and Application.Run would never return.</summary>
    public static void Wait()
    {
      if (!System.Windows.Forms.Application.MessageLoop)
        System.Windows.Forms.Application.DoEvents();
    }

    // The licence state: no licence client is here, so nothing is licensed.
    public static ApplicationSettings.Installation InstallationType => ApplicationSettings.Installation.Undefined;
    public static string InstallationTypeString => InstallationType.ToString();
    public static string SerialNumber => string.Empty;
    public static bool LicenseExpires => false;
    public static int DaysUntilExpiration => 0;
    public static string LicenseUserName => string.Empty;
    public static string LicenseUserOrganization => string.Empty;
    public static bool IsCloudZooNode => false;
    public static bool UserIsLoggedIn => false;
    public static string LoggedInUserName => string.Empty;
    public static System.Drawing.Image LoggedInUserAvatar => null;
  }
}
