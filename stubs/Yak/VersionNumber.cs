// Stands in for the package tool's version numbers: major.minor.patch[.build][-prerelease].
using NuGet.Versioning;

namespace Yak.Helpers
{
  public sealed class VersionNumber
  {
    public int Major { get; private set; }
    public int Minor { get; private set; }
    public int Patch { get; private set; }
    public int Build { get; private set; }
    public string Prerelease { get; private set; }

    public static bool TryParse(string text, out VersionNumber version)
    {
      version = null;
      if (!NuGetVersion.TryParse(text, out NuGetVersion v))
        return false;

      version = new VersionNumber { Major = v.Major, Minor = v.Minor, Patch = v.Patch, Build = v.Revision, Prerelease = v.Release };
      return true;
    }

    public override string ToString() => $"{Major}.{Minor}.{Patch}" + (Build > 0 ? $".{Build}" : string.Empty) + (string.IsNullOrEmpty(Prerelease) ? string.Empty : $"-{Prerelease}");
  }
}
