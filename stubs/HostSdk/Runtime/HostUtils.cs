// Stands in for the host SDK's Rhino.Runtime.HostUtils: an exception caught where native code called in is reported on the command line.
using System;
using System.Linq;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static bool RunningOnWindows { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

    /// <summary>Whether the running host is a pre-release build; this one is a release.</summary>
    public static bool IsPreRelease => false;

    public static bool RunningOnOSX { get { return Environment.OSVersion.Platform == PlatformID.MacOSX; } }

    public delegate void ExceptionReportDelegate(string source, Exception ex);

    /// <summary>Raised with each exception reported, and the source it came from.</summary>
    public static event ExceptionReportDelegate OnExceptionReport;

    public static void ExceptionReport(Exception ex)
    {
      RhinoApp.WriteLine(ex.ToString());
      OnExceptionReport?.Invoke(ex.Source, ex);
    }

    /// <summary>The core assemblies of the framework the host runs on, for scripts to compile against.</summary>
    public static string[] GetSystemReferenceAssemblies()
    {
      var folder = System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location);
      return new[] { "mscorlib.dll", "System.dll", "System.Core.dll", "System.Drawing.dll", "System.Xml.dll", "System.Data.dll" }
        .Select(name => System.IO.Path.Combine(folder, name))
        .Where(System.IO.File.Exists)
        .ToArray();
    }
  }
}
