using Eto.Wpf;
using Microsoft.Win32;
using Rhino;
using Rhino.Runtime;
using Rhino.UI.Runtime;
using RhinoWindows.Controls;
using RhinoWindows.Forms;
using RhinoWindows.WindowsLocalization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// Startup entry for the Windows layer. Start runs its one-time setup only on the first call, but
  /// the two named callbacks at the end are registered on every call.
  /// </summary>
  public static class Initialization
  {
    static bool g_runtime_initialized;

    /// <summary>
    /// This method is called by UnmanagedExports when Rhino is loading the MC
    /// </summary>
    /// <param name="s">
    /// Can be used to differentiate between launching rhino as an "admin/server"
    /// or as a standard "client" with GUI. Passing "headless" skips the GUI
    /// exception handling setup.
    /// </param>
    public static int Start(string s)
    {
      // Stays 1 unless hooking the GUI exception handlers throws. The rest of setup runs either
      // way.
      int rc = 1; // non-zero = SUCCESS which means load me on startup
      if (!g_runtime_initialized)
      {
        g_runtime_initialized = true;
        // Ordinal and case-sensitive, so only the exact string "headless" skips GUI handling. A
        // null argument counts as not headless.
        bool is_headless = "headless".Equals(s, StringComparison.Ordinal);

        if (!is_headless)
        {
          try
          {
            try
            {
              // SetUnhandledExceptionMode throws InvalidOperationException once any Windows Forms
              // control exists on the thread, so this has to run before controls are created.
              System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
            }
            catch (InvalidOperationException)
            {
              // Catch the invalid operation exception just in case someone has already called SetUnhandledExceptonMode for us
            }

            System.Windows.Forms.Application.ThreadException += Rhino.Runtime.HostUtils.UnhandledThreadException;
            // Hooks only the dispatcher of the thread running Start. Other WPF threads need their
            // own handler.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException += (sender, args) =>
            {
              Rhino.Runtime.HostUtils.RhinoCommonExceptionHandler("System.Windows.Threading.Dispatcher.CurrentDispatcher.UnhandledException", sender, args.Exception);
            };
          }
          catch (System.Exception)
          {
            rc = 0;
          }

          // Log messages reach the cloud reporter only in GUI mode. The reporter itself still
          // checks the usage statistics setting on each call.
          HostUtils.OnSendLogMessageToCloud += RaygunMessageReporter;
        }

        // Setup RhinoCommon exception handler and loading RhinoCommon_ScriptLatest
        HostUtils.InitializeRhinoCommon();
        Rhino.UI.Runtime.Initialization.Initialize();

        // Calling SystemEvents once here with an empty action makes it pick and start its events
        // thread now, from this thread, rather than at some later first use.
        Microsoft.Win32.SystemEvents.InvokeOnEventsThread(new Action(() => { }));

        // Turns off WPF binding trace output and keeps only critical resource dictionary traces,
        // which cuts debug output noise.
        PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Off;
        PresentationTraceSources.ResourceDictionarySource.Switch.Level = SourceLevels.Critical;

        // Reuses an existing Eto platform. The cast throws if that platform is not the WPF one.
        Eto.Wpf.Platform etoPlatform = (Eto.Wpf.Platform)Eto.Platform.Instance ?? new Eto.Wpf.Platform();
        EtoStyles.Apply(etoPlatform);
        

        // -----------------------------------
        // Rhino custom styling
        // -----------------------------------
        Rhino.UI.Runtime.EtoStyles.Apply(etoPlatform);
        RhinoWindows.Controls.HostedEtoCollapsibleSection.SetCppHooks();

        // *The Eto.Application must be initialized BEFORE the RhinoSecurityProvider is initialized
        // Otherwise you'll be on Windows Forms (not WPF)
        if (Eto.Forms.Application.Instance is null)
        {
          // Attach binds Eto to the existing host application instead of starting a new message
          // loop.
          new Eto.Forms.Application(etoPlatform).Attach();
        }

        // Lock ability to change font family
        EtoStyles.SetDefaultFont();

        // ------------------------------------------------------------------
        //  Wpf Resources for Styling
        // ------------------------------------------------------------------
        // Color palette
        Application.Current.Resources.MergedDictionaries.Add(EtoStyles.WpfColorDictionary);

        // -----------------------------------
        // wpf styling
        // -----------------------------------
        // Styles """!IMPORTANT!"""
        // This must always be the last one here -- i.e., do not move this line above the "Restore"
        // in "EtoStyles.Apply". Because it contains basic WPF controls style override
        // (because it was hugely time consuming, but is superior to "EtoStyles.Apply",
        // to wait until Eto implements Eto.Wpf.Style versions of those commonly used wpf controls.)
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
        {
          // source: https://stackoverflow.com/a/1637719
          Source = new System.Uri("pack://application:,,,/RhinoWindows;component/themes/WpfStyles.xaml", UriKind.RelativeOrAbsolute),
        });
        

        // Creating an IconButton inside a throwaway DockPanel forces its type and resources to
        // load early. Headless runs skip it because they have no UI.
        if (!is_headless)
        {
          DockPanel host = new DockPanel();
          var iconButton = new IconButton();
          host.Children.Add(iconButton);
        }

        // Assign services - there's a lot more we could do, but a lot of Rhino.UI services are tied
        // to other non-Eto services.
        WinPlatformService service = new WinPlatformService();
        // Both service providers share one instance, so any state it holds is common to both.
        PlatformServiceProvider.Service = service;
        PlatformServiceProviderExtension.Service = service;

        // Internal Rhino call backs that the platform service must respond to
        HostUtils.RegisterNamedCallback("CRhUiDockBarManagerWnd::OnActivateAppEx", CWinAppOnActivateApp);
      }

      HostUtils.RegisterNamedCallback("RhinoInitializationComplete", CallsFromCpp.RhinoInitializationComplete);
      HostUtils.RegisterNamedCallback("ShowMessageBox", CallsFromCpp.ShowMessageBox);
      return rc;
    }

    /// <summary>
    /// Passes native app activation on to Eto. If the "active" parameter is missing, nothing
    /// changes.
    /// </summary>
    static void CWinAppOnActivateApp(object sender, NamedParametersEventArgs args)
    {
      if (args.TryGetBool("active", out bool bActive))
      {
        Eto.Wpf.Forms.ApplicationHandler.Instance.IsActive = bActive;
      }
    }

    /// <summary>
    /// Cached after the first read. A missing key stores an empty string, so it is not looked up
    /// again. A key without an "email" value leaves null, so the lookup repeats.
    /// </summary>
    private static string _user_email;
    /// <summary>
    /// Returns the user's email associated with Rhino Accounts
    /// </summary>
    public static string UserEmail
    {
      get
      {
        if (_user_email == null)
        {
          using (var key = Registry.CurrentUser.OpenSubKey(@"Software\TelteRa"))
          {
            if (key != null)
            {
              _user_email = key.GetValue("email") as string;
            }
            else
            {
              _user_email = "";
            }
          }
        }
        return _user_email;
      }
    }

    static int g_exceptions_reported = 0;
    static Mindscape.Raygun4Net.RaygunClient g_raygun_client;
    /// <summary>
    /// Sends a log entry as a synthetic error message. Any failure is swallowed so that reporting
    /// can never throw into the caller.
    /// </summary>
    static void RaygunMessageReporter(HostUtils.LogMessageType type, string s_class, string desc, string message)
    {
      if (!Analytics.UsageStatisticsEnabled)
        return;
      try
      {
        if (g_raygun_client == null)
        {
          // This client is shared with ExceptionReporter, so whichever reporter runs first decides
          // which key it uses.
          g_raygun_client = new Mindscape.Raygun4Net.RaygunClient("RAYGUN_LOG_API_KEY");
          g_raygun_client.ApplicationVersion = RhinoApp.Version.ToString();
          string id = Analytics.UserId.ToString();
          if (!string.IsNullOrWhiteSpace(id))
          {
            g_raygun_client.User = id;
          }
        }
      }
      catch (System.Exception)
      {

      }

      // Null here means client creation threw above.
      if (g_raygun_client is null)
        return;
      try
      {
        var messageBuilder = Mindscape.Raygun4Net.RaygunMessageBuilder.New;
        messageBuilder.SetClientDetails();
        messageBuilder.SetEnvironmentDetails();
        messageBuilder.SetUser(new Mindscape.Raygun4Net.Messages.RaygunIdentifierMessage(Analytics.UserId.ToString()));
        messageBuilder.SetVersion(RhinoApp.Version.ToString());
        messageBuilder.SetMachineName(Environment.MachineName);

        var message1 = messageBuilder.Build();
        // The string result is never used. The error details are filled in after Build.
        var s = message1.ToString();
        message1.Details.Error = new Mindscape.Raygun4Net.Messages.RaygunErrorMessage();
        message1.Details.Error.Message = desc + " " + message;
        message1.Details.Error.ClassName = s_class;
        message1.Details.MachineName = Environment.MachineName;
        message1.Details.Tags = new List<string> { s_class, desc };

        Dictionary<string, string> docs = new Dictionary<string, string>();
        try
        {
          RhinoDoc[] open_docs = RhinoDoc.OpenDocuments();

          int count = 0;
          foreach (var doc in open_docs)
          {
            // Keys are "document0", "document1" and so on in open order. Unnamed documents are
            // reported as "Untitled".
            docs.Add("document" + count, doc.Name == null ? "Untitled" : doc.Name);
            count++;
          }
        }
        catch (System.Exception)
        {

        }
        message1.Details.UserCustomData = docs;

        g_raygun_client.Send(message1);
      }
      catch (System.Exception)
      {

      }
    }

    /// <summary>
    /// Sends at most 100 exceptions per process. The counter still goes up after the cap, so the
    /// later calls just return.
    /// </summary>
    static void ExceptionReporter(string source, System.Exception ex)
    {
      // Skips reporting while a debugger is attached.
      if (Debugger.IsAttached || ! Analytics.UsageStatisticsEnabled)
        return;
      if (!Analytics.UsageStatisticsEnabled)
        return;

      g_exceptions_reported++;
      if (g_exceptions_reported > 100)
        return;

      try
      {
        if (g_raygun_client == null)
        {
          g_raygun_client = new Mindscape.Raygun4Net.RaygunClient("RAYGUN_EXCEPTION_API_KEY");
          g_raygun_client.ApplicationVersion = RhinoApp.Version.ToString();
          string id = Analytics.UserId.ToString();
          if (!string.IsNullOrWhiteSpace(id))
          {
            g_raygun_client.User = id;
          }
        }
        g_raygun_client.Send(ex);
      }
      catch (System.Exception)
      {

      }
    }
  }
}
