// Stands in for the scripting runtime's package environments: the NuGet packages folder and package specs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace Rhino.Runtime.Code.Environments
{
  public interface IEnviron
  {
    string Id { get; }
    string Path { get; }
    string Location { get; }
    IEnumerable<IPackage> QueryPackages();
  }

  public class EnvironException : Exception
  {
    public EnvironException(string message) : base(message) { }

    public EnvironException(string message, Exception inner) : base(message, inner) { }
  }

  /// <summary>A package id with an optional version ("Id==1.2.3").</summary>
  public class PackageSpec
  {
    public string Id { get; }
    public string Version { get; }

    public PackageSpec(string spec)
    {
      var parts = spec.Split(new[] { "==" }, StringSplitOptions.None);
      Id = parts[0].Trim();
      Version = parts.Length > 1 ? parts[1].Trim() : null;
    }

    public override string ToString() => Version is null ? Id : $"{Id}=={Version}";
  }

  /// <summary>A package file to install from.</summary>
  public sealed class PackageFile
  {
    public string Id { get; }
    public string Path { get; }

    public PackageFile(string id, string path)
    {
      Id = id;
      Path = path;
    }
  }

  /// <summary>The packages folder of NuGet: a folder per lower-case id, a folder per version in it.</summary>
  public sealed class NuGetEnviron : IEnviron
  {
    public static string NuGetGlobalPackagesPath =>
      Environment.GetEnvironmentVariable("NUGET_PACKAGES") is { Length: > 0 } path ? path
      : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");

    public string Path { get; }

    public NuGetEnviron(string path) { Path = path; }

    public string Id => "nuget";

    public string Location => Path;

    /// <summary>The installed packages: one folder per id holding one folder per version.</summary>
    public IEnumerable<IPackage> QueryPackages() =>
      Directory.Exists(Path)
        ? Directory.GetDirectories(Path).SelectMany(d => Directory.GetDirectories(d)
            .Select(v => (IPackage)new NuGetPackage(System.IO.Path.GetFileName(d), System.IO.Path.GetFileName(v))))
        : Enumerable.Empty<IPackage>();

    /// <summary>The folder of an installed package (the highest version when none is named), or null.</summary>
    public string GetPackagePath(string id, string version = null)
    {
      var folder = System.IO.Path.Combine(Path, id.ToLowerInvariant());
      if (!Directory.Exists(folder))
        return null;
      if (version is not null)
        return Directory.Exists(System.IO.Path.Combine(folder, version)) ? System.IO.Path.Combine(folder, version) : null;
      return Directory.GetDirectories(folder)
        .Select(d => (Dir: d, Version: System.Version.TryParse(System.IO.Path.GetFileName(d).Split('-')[0], out var v) ? v : null))
        .Where(p => p.Version is not null)
        .OrderByDescending(p => p.Version)
        .Select(p => p.Dir)
        .FirstOrDefault();
    }

    /// <summary>Installed packages are kept; there is no feed to install others from.</summary>
    public NuGetInstalledPackage AddPackage(PackageSpec spec)
    {
      var path = GetPackagePath(spec.Id, spec.Version) ?? throw new EnvironException($"Package {spec} is not installed and no package source can be reached");
      return new NuGetInstalledPackage(spec.Id, path);
    }

    /// <summary>Unpacks a package file into the folder unless a package of its id and version is there.</summary>
    public string AddPackage(PackageFile package)
    {
      using (var zip = ZipFile.OpenRead(package.Path))
      {
        var nuspec = zip.Entries.First(e => e.FullName.EndsWith(".nuspec", StringComparison.OrdinalIgnoreCase));
        string version;
        using (var reader = new StreamReader(nuspec.Open()))
          version = System.Xml.Linq.XDocument.Load(reader).Descendants().First(e => e.Name.LocalName == "version").Value;
        var target = System.IO.Path.Combine(Path, package.Id.ToLowerInvariant(), version);
        if (Directory.Exists(target))
          return target;
        zip.ExtractToDirectory(target);
        return target;
      }
    }
  }

  public static class NuGetEnvirons
  {
    const string NET_FRAMEWORK_REF_ID = "Microsoft.NETFramework.ReferenceAssemblies.net{0}{1}";

    public static NuGetEnviron User { get; } = new NuGetEnviron(NuGetEnviron.NuGetGlobalPackagesPath);

    static string GetReferenceAssembliesPath(int major, int minor)
    {
      var package = User.GetPackagePath(string.Format(NET_FRAMEWORK_REF_ID, major, minor));
      return package is null ? null : Path.Combine(package, "build", ".NETFramework", $"v{major}.{minor}");
    }

    /// <summary>The assemblies of the newest installed package fitting the spec, for each runtime asked (offline: only what is installed).</summary>
    public static IEnumerable<string> GetPackageLibraries(PackageSpec spec, TargetRuntime runtimes)
    {
      var version = User.GetPackageVersions(spec).FirstOrDefault();
      if (version is null)
        return Enumerable.Empty<string>();
      var package = new NuGetInstalledPackage(spec.Id, Path.Combine(User.Path, spec.Id.ToLowerInvariant(), version.ToNormalizedString()));
      return new[] { TargetRuntime.NETCore, TargetRuntime.NETFramework }.Where(r => runtimes.HasFlag(r)).SelectMany(package.GetLibraries).ToArray();
    }

    public static bool HasReferenceAssemblies(int major, int minor) => GetReferenceAssembliesPath(major, minor) is { } path && Directory.Exists(path);

    /// <summary>The reference assemblies of a .NET Framework version, with its facades when asked.</summary>
    public static IEnumerable<string> GetNETFrameworkReferenceAssemblies(int major, int minor, bool includeFacades)
    {
      var path = GetReferenceAssembliesPath(major, minor);
      if (path is null || !Directory.Exists(path))
        return Enumerable.Empty<string>();
      var dlls = Directory.GetFiles(path, "*.dll").AsEnumerable();
      if (includeFacades && Directory.Exists(Path.Combine(path, "Facades")))
        dlls = dlls.Concat(Directory.GetFiles(Path.Combine(path, "Facades"), "*.dll"));
      return dlls.Where(IsAssembly).ToArray();
    }

    /// <summary>False for the native libraries and modules some reference folders also hold.</summary>
    static bool IsAssembly(string path)
    {
      using (var stream = File.OpenRead(path))
      using (var pe = new System.Reflection.PortableExecutable.PEReader(stream))
        return pe.HasMetadata && System.Reflection.Metadata.PEReaderExtensions.GetMetadataReader(pe).IsAssembly;
    }
  }

  public sealed class ExtractResult
  {
    public PackageFile Value { get; }
    public bool Failure => Value is null;

    public ExtractResult(PackageFile value) { Value = value; }
  }
}
