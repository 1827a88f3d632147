// Stands in for the scripting runtime's entry point: its registries, logger and the machine it runs on.
using System;
using System.Net;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public enum TargetRuntime
  {
    None = 0,
    NETCore = 1,
    NetCore = NETCore,
    NETFramework = 2,
    NetFramework = NETFramework,
    FullFramework = NETFramework,
    Mono = 4,
  }

  public enum TargetOS
  {
    None = 0,
    Windows = 1,
    Mac = 2,
    Linux = 4,
    Any = Windows | Mac | Linux,
  }

  public static class RhinoCode
  {
    public static Logger Logger { get; } = new Logger();

    public static LanguageRegistry Languages { get; } = new LanguageRegistry();

    public static PlatformRegistry Platforms { get; } = new PlatformRegistry();

    public static StorageSiteRegistry StorageSites { get; } = new StorageSiteRegistry();

    public static Projects.ProjectServerRegistry ProjectServers { get; } = new Projects.ProjectServerRegistry();

    public static Execution.ParamConverterRegistry ParamConverters { get; } = new Execution.ParamConverterRegistry();

    /// <summary>The runtime the process runs on (Mono runs the .NET Framework API).</summary>
    public static TargetRuntime TargetRuntime { get; } =
      Type.GetType("System.Runtime.Loader.AssemblyLoadContext") is null ? TargetRuntime.NETFramework : TargetRuntime.NETCore;

    public static TargetOS TargetOS { get; } =
      Environment.OSVersion.Platform == PlatformID.Win32NT ? TargetOS.Windows
      : System.IO.Directory.Exists("/System/Library") ? TargetOS.Mac : TargetOS.Linux;

    public static string UserProfile => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

    /// <summary>The runtime's own folder, where languages deploy their runtimes.</summary>
    public static string DefaultDirectory => System.IO.Path.Combine(UserProfile, ".rhinocode");

    public static string Directory { get; set; } = DefaultDirectory;

    /// <summary>Moves the runtime's folder (the host's root path setting).</summary>
    public static void SetDirectory(string path) => Directory = path;

    /// <summary>Where the runtime unpacks what it needs only for a while (runtime packages before they are installed).</summary>
    public static string TempDirectory => System.IO.Path.Combine(Directory, "temp");

    /// <summary>Removes the entries of the temporary folder older than the age.</summary>
    public static System.Threading.Tasks.Task RunPurgeAsync(TimeSpan age) => System.Threading.Tasks.Task.Run(() =>
    {
      if (!System.IO.Directory.Exists(TempDirectory))
        return;
      foreach (var entry in new System.IO.DirectoryInfo(TempDirectory).GetFileSystemInfos())
      {
        if (DateTime.Now - entry.LastWriteTime <= age)
          continue;
        if (entry is System.IO.DirectoryInfo folder)
          folder.Delete(true);
        else
          entry.Delete();
      }
    });

    /// <summary>The base of the uris of the runtime's own items (editor libraries).</summary>
    public static Uri Base { get; } = new Uri("rhinocode:///");

    public static Stage Stage { get; } = new Stage();

    public static bool CanAccessInternet => true;

    /// <summary>Whether progress (package restore, language loading) is written to the console rather than shown in a meter.</summary>
    public static bool ReportProgressToConsole { get; set; }

    /// <summary>Runs the source as a code of its language in the context; the code that ran.</summary>
    public static Code RunScript(Execution.SourceCode source, Execution.RunContext context)
    {
      var code = source.CreateCode();
      code.Run(context);
      return code;
    }

    /// <summary>Asks the address for its headers; false when it does not answer within a few seconds.</summary>
    public static bool IsWebConnected(string url)
    {
      try
      {
        var request = WebRequest.Create(url);
        request.Method = "HEAD";
        request.Timeout = 3000;
        using (request.GetResponse())
          return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }

  public sealed class Logger : Logging.ILogger
  {
    public void Info(string message) => Write("INFO", message);

    public void Warn(string message) => Write("WARN", message);

    public void Error(string message) => Write("ERROR", message);

    public void Debug(string message) => Write("DEBUG", message);

    public void Trace(string message) => Write("TRACE", message);

    static void Write(string level, string message)
    {
      System.Diagnostics.Trace.WriteLine($"{level} {message}");
    }
  }
}
