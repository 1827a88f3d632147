// Stands in for the scripting runtime's platform spec and telemetry: which platforms a code asks for ("#! platform: taxon"), and the usage events a platform sends.
using System;

namespace Rhino.Runtime.Code.Platform
{
  public sealed class PlatformSpec
  {
    public static PlatformSpec Any { get; } = new PlatformSpec("*");

    /// <summary>The taxon of the platform asked for; "*" passes any.</summary>
    public string Taxon { get; }

    public PlatformSpec(string taxon) { Taxon = taxon; }

    public bool Passes(IPlatform platform) => Taxon == "*" || string.Equals(Taxon, platform.Id.Taxon, StringComparison.OrdinalIgnoreCase);

    public override string ToString() => Taxon;
  }

  public abstract class Telemetry
  {
    public abstract void Send(string action, string source);

    public abstract void Send<TValue>(string action, string source, TValue payload);
  }

  /// <summary>A server projects are published to, named for the user.</summary>
  public class ProjectPublishTargetUri
  {
    public string Title { get; }
    public System.Uri Uri { get; }

    public ProjectPublishTargetUri(string title, System.Uri uri) { Title = title; Uri = uri; }
  }
}
