// Stands in for the scripting runtime's project settings: build and publish targets, the host spec a build aims at, and project errors.
using System;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code
{
  public enum TargetArchitecture
  {
    Any = 0,
    /// <summary>Built for no architecture in particular (a package of scripts).</summary>
    None = Any,
    NONE = None,
    X64 = 1,
    Arm64 = 2,
    /// <summary>The architecture of the running process.</summary>
    Auto = 3,
  }
}

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>A host version, whole (8.*) or to the minor (8.11); a part that is not given is -1.</summary>
  public sealed class HostVersionSpec
  {
    static readonly Regex s_version = new Regex(@"(\d+)\.(\d+|\*)");

    public int Major { get; } = -1;
    public int Minor { get; } = -1;
    public bool HasMinor => Minor >= 0;

    public HostVersionSpec(uint major) { Major = (int)major; }

    public HostVersionSpec(uint major, uint minor) { Major = (int)major; Minor = (int)minor; }

    /// <summary>Reads the first "major.minor" or "major.*" of a spec such as "Rhino3D (8.*) (Windows)".</summary>
    public HostVersionSpec(string spec)
    {
      Match m = s_version.Match(spec ?? string.Empty);
      if (!m.Success)
        return;

      Major = int.Parse(m.Groups[1].Value);
      if (m.Groups[2].Value != "*")
        Minor = int.Parse(m.Groups[2].Value);
    }

    public override string ToString() => HasMinor ? $"{Major}.{Minor}" : $"{Major}.*";

    // Specs order by major, then minor; a spec of any minor ("8.*") comes before every minor of its major.
    static int Compare(HostVersionSpec a, HostVersionSpec b) => a.Major != b.Major ? a.Major.CompareTo(b.Major) : a.Minor.CompareTo(b.Minor);

    public override bool Equals(object obj) => obj is HostVersionSpec other && Compare(this, other) == 0;
    public override int GetHashCode() => Major * 397 ^ Minor;

    public static bool operator ==(HostVersionSpec a, HostVersionSpec b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(HostVersionSpec a, HostVersionSpec b) => !(a == b);
    public static bool operator >=(HostVersionSpec a, HostVersionSpec b) => Compare(a, b) >= 0;
    public static bool operator <=(HostVersionSpec a, HostVersionSpec b) => Compare(a, b) <= 0;
    public static bool operator >(HostVersionSpec a, HostVersionSpec b) => Compare(a, b) > 0;
    public static bool operator <(HostVersionSpec a, HostVersionSpec b) => Compare(a, b) < 0;
  }

  /// <summary>The host application a build aims at.</summary>
  public sealed class HostSpec
  {
    public string Name { get; }
    public HostVersionSpec Version { get; }
    public TargetOS OS { get; }
    public TargetArchitecture Architecture { get; }

    public HostSpec(string name, HostVersionSpec version, TargetOS os, TargetArchitecture architecture)
    {
      Name = name;
      Version = version;
      OS = os;
      Architecture = architecture;
    }
  }

  public sealed class ProjectBuildTarget
  {
    public string Title { get; }
    public HostSpec Host { get; }
    public string Slug { get; }

    public ProjectBuildTarget(string title, string appName, HostVersionSpec version, TargetOS os, TargetArchitecture architecture, string slug)
    {
      Title = title;
      Host = new HostSpec(appName, version, os, architecture);
      Slug = slug;
    }

    public override string ToString() => Title;
  }

  public sealed class ProjectPublishTarget
  {
    public string Title { get; }

    public ProjectPublishTarget(string text) { Title = text; }

    public override string ToString() => Title;
  }

  /// <summary>What a project builds for and where it publishes; the build path is where build outputs go.</summary>
  public partial class ProjectSettings
  {
    public ProjectBuildTarget BuildTarget { get; set; }
    public ProjectPublishTarget PublishTarget { get; set; }
    public Uri BuildPath { get; set; }

    public ProjectSettings() { }

    public ProjectSettings(ProjectBuildTarget buildTarget, ProjectPublishTarget publishTarget)
    {
      BuildTarget = buildTarget;
      PublishTarget = publishTarget;
    }

    public ProjectSettings(ProjectSettings settings)
    {
      BuildTarget = settings.BuildTarget;
      PublishTarget = settings.PublishTarget;
      BuildPath = settings.BuildPath;
    }
  }

  public class ProjectException : Exception
  {
    public ProjectException(string message) : base(message) { }

    public ProjectException(string message, Exception inner) : base(message, inner) { }
  }

  public class ProjectBuildException : ProjectException
  {
    public ProjectBuildException(string message) : base(message) { }

    public ProjectBuildException(string message, Exception inner) : base(message, inner) { }
  }
}
