/*
 * Manages one package environment as a folder on disk. The folder is added to the search paths,
 * and installed packages are found from the *.dist-info folders inside it. Wheels are installed by
 * unzipping them into the folder, and removal deletes the package and dist-info folders. NuGet
 * packages are tried first on add and remove through the base helpers. After each change the
 * package cache is refreshed and the matching event is raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages.IronPython2.Exceptions;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  public class IronPythonEnviron : PythonEnviron
  {
    /// <summary>
    /// Holds the lazy sequence from QueryPackages, so Contains and QueryPackage re-read the folder
    /// on each enumeration rather than using a snapshot.
    /// </summary>
    IEnumerable<IPackage> _packages = Enumerable.Empty<IPackage>();

    string _location;

    public override string Id { get; }

    public override string Location => _location;

    public IronPythonEnviron(string id, IronPythonEnvirons environs)
    {
      Id = id;

      string tmpLoc = Path.Combine(environs.Location, Guid.NewGuid().ToString());
      // The folder is named "id-uniqueid", and the constructor that takes only a location reads
      // the id back as the text before the last '-'.
      InitFromLocation(Path.Combine(environs.Location, id + "-" + RhinoCode.Stage.CreateUniqueId(tmpLoc)));
    }

    public IronPythonEnviron(string id, string location)
    {
      Id = id;
      InitFromLocation(location);
    }

    public IronPythonEnviron(string location)
    {
      // The id is the text before the last '-'. For "my-env-ab12", Id becomes
      // "my-env".
      string[] parts = Path.GetFileName(location).Split('-');
      Id = string.Join("-", parts.Take(Math.Max(1, parts.Length - 1)));

      InitFromLocation(location);
    }

    private void InitFromLocation(string location)
    {
      _location = location;
      _location.EnsureDirectory();

      m_searchPaths.Add(_location);
      UpdatePackageCache();
    }



    public override bool Contains(PackageSpec pkgSpec) => Contains(new PythonPackageSpec(pkgSpec));

    public bool Contains(PythonPackageSpec pkgSpec) => _packages.Any(p => pkgSpec.Matches(p));

    public override IPackage QueryPackage(PackageSpec pkgSpec)
    {
      PythonPackageSpec spec = new PythonPackageSpec(pkgSpec);
      return _packages.Where(p => spec.Matches(p)).FirstOrDefault();
    }

    public override IEnumerable<IPackage> QueryPackages()
    {
      string[] distInfoDirs = Directory.EnumerateDirectories(Location, "*.dist-info").ToArray();
      foreach (string whlCacheDir in distInfoDirs)
      {
        // A folder "requests-2.27.1.dist-info" splits into name "requests" and version "2.27.1".
        // Names that contain another '-' give more than two parts and are skipped.
        string[] nameVersion = Path.GetFileName(whlCacheDir).Replace(".dist-info", string.Empty).Split('-');
        if (nameVersion.Length != 2) continue;

        yield return new IronPythonPackage(nameVersion[0], nameVersion[1]);
      }
    }



    public override IPackage AddPackage(PackageSpec pkgSpec) => AddPackage(pkgSpec, null);

    public override IPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress)
    {
      // Lookup order: a NuGet package is tried first, then an already installed match is returned
      // without reinstalling, and only a wheel spec is extracted. Any other spec throws
      // PackageIsNotWheelException.
      if (TryAddNuGetPackage(pkgSpec, out NuGetPackage pkg, progress)) return pkg;

      IPackage queryPkg = QueryPackage(pkgSpec);
      if (queryPkg is not null) return queryPkg;

      if (pkgSpec is PythonWheelSpec wheelSpec)
      {
        progress?.Report(new ProgressReport(0.0f, $"Installing {wheelSpec}"));
        InstallWheel(wheelSpec.Location);
        UpdatePackageCache();

        // The package is queried again after the cache refresh, so the event and the return value
        // carry what the dist-info folder now describes. FirstOrDefault gives null if no dist-info
        // matches.
        IPackage installedPkg = QueryPackage(pkgSpec);
        PackagesAdded?.Invoke(this, new PackagesEventArgs(installedPkg));
        return installedPkg;
      }

      throw new PackageIsNotWheelException(pkgSpec);
    }

    public override IPackage RemovePackage(PackageSpec pkgSpec) => RemovePackage(pkgSpec, null);

    public override IPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress)
    {
      if (TryRemoveNuGetPackage(pkgSpec, out NuGetPackage pkg, progress)) return pkg;


      IPackage queryPkg = QueryPackage(pkgSpec);
      if (queryPkg is null) throw new EnvironException($"Package is not installed: {pkgSpec}");

      // The package folder is taken to be named by its Id, and the dist-info folder by
      // "Id-Version", matching how QueryPackages parses it. Either folder is skipped if it is
      // absent.
      string pkgDir = Path.Combine(Location, queryPkg.Id);
      string distInfoDir = Path.Combine(Location, $"{queryPkg.Id}-{queryPkg.Version}.dist-info");

      progress?.Report(new ProgressReport(0.0f, $"Uninstalling {pkgSpec}"));
      if (Directory.Exists(pkgDir)) Directory.Delete(pkgDir, true);
      if (Directory.Exists(distInfoDir)) Directory.Delete(distInfoDir, true);

      UpdatePackageCache();

      PackagesRemoved?.Invoke(this, new PackagesEventArgs(queryPkg));

      return queryPkg;
    }

    /// <summary>
    /// Paths come out in reverse order of addition with duplicates removed, so the most recently
    /// added path is listed first.
    /// </summary>
    public override IEnumerable<string> SearchPaths => m_searchPaths.Reverse().Distinct();



    public void InstallWheel(string wheelPath)
    {
      try
      {
        using (ZipArchive archive = ZipFile.OpenRead(wheelPath))
        {
          // A wheel is a zip archive and is extracted straight into the environment root. Any
          // failure, such as a file that already exists, is logged and rethrown as
          // EnvironException.
          archive.ExtractToDirectory(Location);
        }
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"wheel install error | {e}");
        throw new EnvironException($"Error extracting wheel from {wheelPath} to {Location}", e);
      }
    }

    private void UpdatePackageCache() => _packages = QueryPackages();



    public override event EnvironEventHandler<PackagesEventArgs> PackagesAdded;

    public override event EnvironEventHandler<PackagesEventArgs> PackagesRemoved;
  }
}
