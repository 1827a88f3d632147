// Stands in for the scripting runtime's language specs: a taxonomy pattern ('*' matches one part) and an optional version.
using System;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageSpec
  {
    public static LanguageSpec Any { get; } = new LanguageSpec("*.*.*");
    public static LanguageSpec CSharp { get; } = new LanguageSpec("*.*.csharp");
    public static LanguageSpec VisualBasic { get; } = new LanguageSpec("*.*.visualbasic");

    public string Taxon { get; }
    public Version Version { get; }

    public LanguageSpec(string taxon, string version = null)
    {
      Taxon = taxon;
      Version = version is null ? null : Version.Parse(version.Contains('.') ? version : version + ".0");
    }

    /// <summary>True when each part of the taxonomy matches ('*' matches any part) and the version, when given, shares its major and minor.</summary>
    public bool Matches(LanguageIdentity id)
    {
      var mine = Taxon.Split('.');
      var theirs = id.Taxon.Split('.');
      if (mine.Length != theirs.Length)
        return false;
      if (mine.Where((p, i) => p != "*" && !string.Equals(p, theirs[i], StringComparison.OrdinalIgnoreCase)).Any())
        return false;
      return Version is null || (Version.Major == id.Version.Major && Version.Minor == id.Version.Minor);
    }

    public override string ToString() => Version is null ? Taxon : $"{Taxon}@{Version}";
  }

  public sealed class LanguageIdentity
  {
    public string Name { get; }
    public string Taxon { get; }
    public Version Version { get; }

    public LanguageIdentity(string name, string taxon, Version version)
    {
      Name = name;
      Taxon = taxon;
      Version = version;
    }

    public override string ToString() => $"{Taxon}@{Version}";
  }
}
