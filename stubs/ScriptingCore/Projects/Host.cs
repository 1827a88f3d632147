// Stands in for the scripting runtime's host: the application (name and version) a project is built in.
using System;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code
{
  public sealed class HostVersion
  {
    public int Major { get; }
    public int Minor { get; }
    public int Patch { get; }

    public HostVersion(Version version)
    {
      Major = version.Major;
      Minor = version.Minor;
      Patch = Math.Max(0, version.Build);
    }

    public HostVersion(int major, int minor)
    {
      Major = major;
      Minor = minor;
    }

    public static explicit operator HostVersion(Version version) => new HostVersion(version);

    public override string ToString() => $"{Major}.{Minor}";
  }

  public sealed class Host : ISerializable
  {
    /// <summary>No host: a project saved without one.</summary>
    public static Host None { get; } = new Host(string.Empty, new HostVersion(0, 0));

    public string Name { get; private set; }
    public HostVersion Version { get; private set; }

    /// <summary>The processor architecture the running process is built for.</summary>
    public TargetArchitecture Architecture { get; } =
      System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm64
        ? TargetArchitecture.Arm64 : TargetArchitecture.X64;

    [DataConstructor]
    Host() { }

    public Host(string name, HostVersion version)
    {
      Name = name;
      Version = version;
    }

    public Host(string name, Version version) : this(name, new HostVersion(version)) { }

    public void Read(IReader reader)
    {
      Name = reader.TryReadString("name", out var name) ? name : string.Empty;
      Version = reader.TryReadString("version", out var version) && System.Version.TryParse(version, out var v)
        ? new HostVersion(v) : new HostVersion(0, 0);
    }

    public void Write(IWriter writer)
    {
      writer.WriteString("name", Name);
      writer.WriteString("version", Version.ToString());
    }

    public override string ToString() => $"{Name} ({Version})";
  }
}
