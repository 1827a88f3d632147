// Stands in for the scripting runtime's language specs: a taxonomy pattern ('*' matches one part) and an optional version.
using System;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// A language pattern: taxon parts (developer, implementation, family; '*' matches any) and version parts (-1 matches any).
  /// A spec is "greater" than another when it names more parts, so sorting descending puts the most specific first.
  /// </summary>
  [System.Text.Json.Serialization.JsonConverter(typeof(LanguageSpecJsonConverter))]
  public partial class LanguageSpec : IEquatable<LanguageSpec>, IComparable<LanguageSpec>, IComparable
  {
    public static LanguageSpec Any { get; } = new LanguageSpec("*.*.*");
    public static LanguageSpec CSharp { get; } = new LanguageSpec("*.*.csharp");
    public static LanguageSpec VisualBasic { get; } = new LanguageSpec("*.*.visualbasic");
    public static LanguageSpec Python2 { get; } = new LanguageSpec("*.*.python", "2");
    public static LanguageSpec Python3 { get; } = new LanguageSpec("*.*.python", "3");
    /// <summary>IronPython, the Python 2 of the .NET runtime.</summary>
    public static LanguageSpec IronPython2 { get; } = new LanguageSpec("*.ironpython.python", "2");

    public LanguageTaxon Taxon { get; }
    public LanguageSpecVersion Version { get; }

    public LanguageSpec(string taxon, string version = null)
    {
      Taxon = LanguageTaxon.Parse(taxon);
      Version = LanguageSpecVersion.Parse(version);
    }

    /// <summary>
    /// Reads "taxon[-version]" ("python-3", "vendor.ironpython.python-2.7", "*.*.csharp"); a taxon of fewer than three
    /// parts names the family, then the implementation, from the right.
    /// </summary>
    public static bool TryParse(string text, out LanguageSpec spec)
    {
      spec = null;
      if (string.IsNullOrWhiteSpace(text))
        return false;
      // "python-3" or, as a "#!" line writes it, "python 3"
      text = text.Trim();
      var dash = text.IndexOfAny(new[] { '-', ' ' });
      var taxon = dash < 0 ? text : text.Substring(0, dash);
      var version = dash < 0 ? null : text.Substring(dash + 1).Trim();
      var parts = taxon.Split('.');
      if (parts.Length > 3 || parts.Any(p => p.Length == 0))
        return false;
      if (version is not null && !version.Split('.').All(v => int.TryParse(v, out var n) && n >= 0))
        return false;
      spec = new LanguageSpec(string.Join(".", Enumerable.Repeat("*", 3 - parts.Length).Concat(parts)), version);
      return true;
    }

    /// <summary>True when each part of the taxonomy matches ('*' matches any part) and the version, when given, shares its major and minor.</summary>
    public bool Matches(LanguageIdentity id)
    {
      if (!Taxon.Matches(id.Taxon))
        return false;
      return (Version.Major == -1 || Version.Major == id.Version.Major) && (Version.Minor == -1 || Version.Minor == id.Version.Minor);
    }

    /// <summary>True when the two patterns can name the same language: each taxon and version part is equal or a wildcard on either side.</summary>
    public virtual bool Matches(LanguageSpec other) => other is not null && Taxon.Matches(other.Taxon) && Version.Matches(other.Version);

    public int CompareTo(LanguageSpec other)
    {
      if (other is null)
        return 1;
      var c = Taxon.Specificity.CompareTo(other.Taxon.Specificity);
      if (c == 0)
        c = Version.Specificity.CompareTo(other.Version.Specificity);
      return c != 0 ? c : Version.CompareTo(other.Version);
    }

    int IComparable.CompareTo(object obj) => CompareTo(obj as LanguageSpec);

    public bool Equals(LanguageSpec other) => other is not null && Taxon.Equals(other.Taxon) && Version.Equals(other.Version);

    public override bool Equals(object obj) => Equals(obj as LanguageSpec);

    public override int GetHashCode() => Taxon.GetHashCode() * 397 ^ Version.GetHashCode();

    public static bool operator ==(LanguageSpec a, LanguageSpec b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(LanguageSpec a, LanguageSpec b) => !(a == b);

    public override string ToString() => Version.Specificity == 0 ? Taxon.ToString() : $"{Taxon}@{Version}";

    /// <summary>A title to show: the name of the latest registered language the spec matches, else its family.</summary>
    public virtual string GetDetailedTitle() => GetTitle();

    public virtual string GetTitle() => RhinoCode.Languages.QueryLatest(this)?.Id.Name ?? Taxon.Family;
  }

  public sealed class LanguageTaxon : IEquatable<LanguageTaxon>
  {
    public string Developer { get; }
    public string Implementation { get; }
    public string Family { get; }

    public LanguageTaxon(string developer, string implementation, string family)
    {
      Developer = developer;
      Implementation = implementation;
      Family = family;
    }

    /// <summary>"a.b.c"; fewer parts fill from the right (family last), the rest are '*'.</summary>
    public static LanguageTaxon Parse(string taxon)
    {
      var parts = (taxon ?? "*.*.*").Split('.');
      var all = Enumerable.Repeat("*", Math.Max(0, 3 - parts.Length)).Concat(parts).ToArray();
      return new LanguageTaxon(all[0], all[1], string.Join(".", all.Skip(2)));
    }

    internal int Specificity => new[] { Developer, Implementation, Family }.Count(p => p != "*");

    internal bool Matches(LanguageTaxon other) => PartMatches(Developer, other.Developer) && PartMatches(Implementation, other.Implementation) && PartMatches(Family, other.Family);

    static bool PartMatches(string a, string b) => a == "*" || b == "*" || string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public bool Equals(LanguageTaxon other) =>
      other is not null && string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object obj) => Equals(obj as LanguageTaxon);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());

    public static implicit operator string(LanguageTaxon taxon) => taxon?.ToString();

    public override string ToString() => $"{Developer}.{Implementation}.{Family}";

    /// <summary>The taxon as one id ("developer.implementation.family").</summary>
    public string Id => ToString();
  }

  /// <summary>Major.minor.patch.build; a part not given is -1 and matches any.</summary>
  public sealed class LanguageSpecVersion : IEquatable<LanguageSpecVersion>, IComparable<LanguageSpecVersion>
  {
    public int Major { get; }
    public int Minor { get; }
    public int Patch { get; }
    public int Build { get; }

    LanguageSpecVersion(int[] parts)
    {
      Major = parts.Length > 0 ? parts[0] : -1;
      Minor = parts.Length > 1 ? parts[1] : -1;
      Patch = parts.Length > 2 ? parts[2] : -1;
      Build = parts.Length > 3 ? parts[3] : -1;
    }

    public static LanguageSpecVersion Parse(string version) =>
      new LanguageSpecVersion(string.IsNullOrEmpty(version) ? Array.Empty<int>() : version.Split('.').Select(int.Parse).ToArray());

    int[] Parts => new[] { Major, Minor, Patch, Build };

    internal int Specificity => Parts.Count(p => p != -1);

    internal bool Matches(LanguageSpecVersion other) => Parts.Zip(other.Parts, (a, b) => a == -1 || b == -1 || a == b).All(m => m);

    public int CompareTo(LanguageSpecVersion other) =>
      Parts.Zip(other.Parts, (a, b) => a.CompareTo(b)).FirstOrDefault(c => c != 0);

    public bool Equals(LanguageSpecVersion other) => other is not null && Parts.SequenceEqual(other.Parts);

    public override bool Equals(object obj) => Equals(obj as LanguageSpecVersion);

    public override int GetHashCode() => ((Major * 397 ^ Minor) * 397 ^ Patch) * 397 ^ Build;

    public override string ToString() => string.Join(".", Parts.Where(p => p != -1));
  }

  /// <summary>A registered language's exact identity; callers use it as the spec that names only that language.</summary>
  public sealed class LanguageIdentity : LanguageSpec
  {
    public string Name { get; }
    public new Version Version { get; }

    public LanguageIdentity(string name, string taxon, Version version) : base(taxon, version?.ToString())
    {
      Name = name;
      Version = version;
    }

    public override string GetTitle() => Name;

    /// <summary>The title with the version ("Python 3.9"), unless the name already ends in it.</summary>
    public override string GetDetailedTitle() => Version is null || Name.EndsWith(Version.ToString(2)) ? Name : $"{Name} {Version.ToString(2)}";

    /// <summary>The spec of the language's family at its major version ("*.*.python" 3).</summary>
    public LanguageSpec LanguageFamilyMajorSpec => new LanguageSpec($"*.*.{Taxon.Family}", Version?.Major.ToString());

    /// <summary>The spec of exactly this language (its taxon and version) as a plain spec.</summary>
    public LanguageSpec LanguageSnaphotSpec => new LanguageSpec(Taxon.ToString(), Version?.ToString());

    public override string ToString() => $"{Taxon}@{Version}";
  }
}
