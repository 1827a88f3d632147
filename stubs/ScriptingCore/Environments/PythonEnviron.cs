// Stands in for the scripting runtime's Python package environments: a folder of packages, the specs that match them and wheel files to install.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino.Runtime.Code.Environments
{
  /// <summary>A Python environment: its packages and the paths Python searches for modules.</summary>
  public abstract class PythonEnviron : IEnviron
  {
    protected readonly ICollection<string> m_searchPaths = new List<string>();

    public abstract string Id { get; }
    public abstract string Location { get; }
    string IEnviron.Path => Location;
    public virtual IEnumerable<string> SearchPaths => m_searchPaths;

    /// <summary>The paths Python searches for modules become these, in their order.</summary>
    public void SetSearchPaths(IEnumerable<string> paths)
    {
      m_searchPaths.Clear();
      foreach (var path in paths)
        m_searchPaths.Add(path);
    }

    public abstract bool Contains(PackageSpec pkgSpec);
    public abstract IPackage QueryPackage(PackageSpec pkgSpec);
    public abstract IEnumerable<IPackage> QueryPackages();
    public abstract IPackage AddPackage(PackageSpec pkgSpec);
    public abstract IPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);
    public abstract IPackage RemovePackage(PackageSpec pkgSpec);
    public abstract IPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress);

    public abstract event EnvironEventHandler<PackagesEventArgs> PackagesAdded;
    public abstract event EnvironEventHandler<PackagesEventArgs> PackagesRemoved;

    /// <summary>NuGet feeds are not reachable here: no spec is taken as a NuGet package.</summary>
    protected bool TryAddNuGetPackage(PackageSpec pkgSpec, out NuGetPackage package, IProgress<ProgressReport> progress)
    {
      package = null;
      return false;
    }

    /// <summary>No NuGet package is installed into a Python environment here, so none is removed.</summary>
    protected bool TryRemoveNuGetPackage(PackageSpec pkgSpec, out NuGetPackage package, IProgress<ProgressReport> progress)
    {
      package = null;
      return false;
    }

    public override string ToString() => Id;
  }

  /// <summary>A package spec read the Python way: names compare case-insensitively with '-', '_' and '.' alike.</summary>
  public sealed class PythonPackageSpec
  {
    public string Id { get; }
    public string Version { get; }

    public PythonPackageSpec(PackageSpec spec)
    {
      Id = spec.Id;
      Version = spec.Version;
    }

    public bool Matches(IPackage package) =>
      Normalize(package.Id) == Normalize(Id) && (Version is null || Version == package.Version);

    static string Normalize(string name) => name.Replace('-', '_').Replace('.', '_').ToLowerInvariant();
  }

  /// <summary>A wheel file: "name-version(-build)?-python-abi-platform.whl".</summary>
  public sealed class PythonWheelSpec : PackageSpec
  {
    public string Location { get; }

    public PythonWheelSpec(string location) : base(ToSpec(location)) { Location = location; }

    static string ToSpec(string location)
    {
      var parts = System.IO.Path.GetFileNameWithoutExtension(location).Split('-');
      return parts.Length < 2 ? parts[0] : $"{parts[0]}=={parts[1]}";
    }
  }
}
