// Stands in for the host SDK's HostUtils as the Windows layer calls it: exception handlers, the cloud log hook, named callbacks from native code, assembly loading.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public enum LogMessageType
    {
      unknown = 0,
      information = 1,
      warning = 2,
      error = 3,
      assert = 4
    }

    public delegate void SendLogMessageToCloudDelegate(LogMessageType msg_type, string classname, string description, string message);

    /// <summary>Called with each log message meant for the crash-reporting service.</summary>
    public static SendLogMessageToCloudDelegate OnSendLogMessageToCloud;

    static readonly Dictionary<string, EventHandler<NamedParametersEventArgs>> s_named_callbacks = new Dictionary<string, EventHandler<NamedParametersEventArgs>>();
    static bool s_initialized;

    /// <summary>Loads the assembly at the path (throws when it is not there).</summary>
    public static Assembly LoadAssemblyFrom(string path)
    {
      return Assembly.LoadFrom(path);
    }

    /// <summary>Reports exceptions nothing caught, once.</summary>
    public static void InitializeRhinoCommon()
    {
      if (s_initialized)
        return;
      s_initialized = true;
      AppDomain.CurrentDomain.UnhandledException += (sender, args) => RhinoCommonExceptionHandler("AppDomain.CurrentDomain.UnhandledException", sender, args.ExceptionObject as Exception);
    }

    public static void UnhandledThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
      RhinoCommonExceptionHandler("System.Windows.Forms.Application.ThreadException", sender, e.Exception);
    }

    public static void RhinoCommonExceptionHandler(string source, object sender, Exception ex)
    {
      RhinoApp.WriteLine(source);
      if (ex != null)
        ExceptionReport(ex);
    }

    /// <summary>Keeps the callback native code calls by the name (a later one replaces it).</summary>
    public static void RegisterNamedCallback(string name, EventHandler<NamedParametersEventArgs> callback)
    {
      s_named_callbacks[name] = callback;
    }

    /// <summary>What native code does to call a named callback; false when none is registered.</summary>
    public static bool ExecuteNamedCallback(string name, NamedParametersEventArgs args)
    {
      if (!s_named_callbacks.TryGetValue(name, out var callback))
        return false;
      callback(null, args);
      return true;
    }
  }
}
