// Stands in for the scripting runtime's platform identity, start status and pause request: what names a host platform, whether it is ready, and a pause it is asked to hold.
using System;

namespace Rhino.Runtime.Code.Platform
{
  public sealed class PlatformIdentity
  {
    public string Name { get; }
    public string Title { get; }
    public string Description { get; }
    public string Key { get; }
    public string Taxon { get; }
    public Version Version { get; }

    public PlatformIdentity(string name, string title, string description, string key, string taxon, Version version)
    {
      Name = name;
      Title = title;
      Description = description;
      Key = key;
      Taxon = taxon;
      Version = version;
    }

    public override string ToString() => $"{Taxon}@{Version}";
  }

  public sealed class PlatformStatus
  {
    public bool IsReady { get; private set; }

    public void BeginInit() => IsReady = false;

    public void EndInit() => IsReady = true;

    /// <summary>Ends the start with an error: the platform is not ready, and the error says why.</summary>
    public void EndInit(string message, Diagnostics.Diagnostic error)
    {
      IsReady = false;
      Message = message;
      Error = error;
    }

    public string Message { get; private set; }
    public Diagnostics.Diagnostic Error { get; private set; }
  }

  /// <summary>What the host lets scripts do.</summary>
  public sealed class PlatformOptions
  {
    public bool CanAccessInternet { get; set; }
  }

  public sealed class PauseContext
  {
    public Guid Id { get; }
    public string Message { get; }

    public PauseContext(Guid id, string message)
    {
      Id = id;
      Message = message;
    }
  }
}
