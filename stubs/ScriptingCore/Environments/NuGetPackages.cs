// Stands in for the scripting runtime's installed NuGet packages: a package folder, its version and its libraries, and the installed versions of a package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NuGet.Versioning;

namespace Rhino.Runtime.Code.Environments
{
  public sealed class NuGetInstalledPackage
  {
    public string Id { get; }
    public string Path { get; }
    public NuGetVersion NuGetVersion { get; }

    public NuGetInstalledPackage(string id, string path)
    {
      Id = id;
      Path = path;
      NuGetVersion = NuGetVersion.Parse(System.IO.Path.GetFileName(path.TrimEnd('/', '\\')));
    }

    /// <summary>The assemblies of the package's library folder for the runtime (net4x for the .NET Framework, the newest first).</summary>
    public IEnumerable<string> GetLibraries(TargetRuntime runtime)
    {
      var lib = System.IO.Path.Combine(Path, "lib");
      if (!Directory.Exists(lib))
        return Enumerable.Empty<string>();
      var prefix = runtime == TargetRuntime.NETCore ? "net" : "net4";
      var folder = Directory.GetDirectories(lib)
        .Where(d => System.IO.Path.GetFileName(d).StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && (runtime == TargetRuntime.NETCore || !System.IO.Path.GetFileName(d).Contains('.')))
        .OrderByDescending(d => System.IO.Path.GetFileName(d))
        .FirstOrDefault();
      return folder is null ? Enumerable.Empty<string>() : Directory.GetFiles(folder, "*.dll");
    }
  }

  public static class NuGetPackageVersions
  {
    /// <summary>The installed versions of the package that fit the spec's version ("8.*" any 8, "8.4" any 8.4, none any), the newest first.</summary>
    public static IEnumerable<NuGetVersion> GetPackageVersions(this NuGetEnviron environ, PackageSpec spec)
    {
      var folder = System.IO.Path.Combine(environ.Path, spec.Id.ToLowerInvariant());
      if (!Directory.Exists(folder))
        return Enumerable.Empty<NuGetVersion>();
      var pattern = spec.Version?.TrimEnd('*').TrimEnd('.');
      return Directory.GetDirectories(folder)
        .Select(d => NuGetVersion.TryParse(System.IO.Path.GetFileName(d), out var v) ? v : null)
        .Where(v => v is not null && (string.IsNullOrEmpty(pattern) || v.ToNormalizedString() == pattern || v.ToNormalizedString().StartsWith(pattern + ".")))
        .OrderByDescending(v => v)
        .ToArray();
    }
  }
}
