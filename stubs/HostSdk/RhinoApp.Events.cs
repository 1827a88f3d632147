// Stands in for the host SDK's application events and state: initialized, idle and closing, the running command count, writing to the command line, where the host runs from.
using System;
using System.IO;

namespace Rhino
{
  public static partial class RhinoApp
  {
    static int s_inCommand;

    /// <summary>Raised once the host has loaded its plug-ins.</summary>
    public static event EventHandler Initialized;

    /// <summary>Raised when the host waits for a command.</summary>
    public static event EventHandler Idle;

    /// <summary>Raised when the host closes.</summary>
    public static event EventHandler Closing;

    /// <summary>Whether the host lets plug-ins use the internet (its default setting allows it).</summary>
    public static bool IsInternetAccessAllowed => true;

    /// <summary>The number of commands running (a command may run another).</summary>
    public static int InCommand => s_inCommand;

    /// <summary>Writes to the host's command line without ending the line.</summary>
    public static void Write(string message)
    {
      Console.Out.Write(message);
    }

    /// <summary>The folder the host runs from.</summary>
    public static DirectoryInfo GetExecutableDirectory() =>
      new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

    internal static void OnInitialized() => Initialized?.Invoke(null, EventArgs.Empty);

    internal static void OnIdle() => Idle?.Invoke(null, EventArgs.Empty);

    internal static void OnClosing() => Closing?.Invoke(null, EventArgs.Empty);

    internal static void OnCommandBegin() => s_inCommand++;

    internal static void OnCommandEnd() => s_inCommand--;
  }
}
