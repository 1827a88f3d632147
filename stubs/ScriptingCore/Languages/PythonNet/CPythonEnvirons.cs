// Stands in for the scripting runtime's CPython environments: one shared environment whose module search paths are put on the interpreter's sys.path; no package can be installed into it (no package index is reachable).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code.Languages.PythonNet
{
  public sealed class CPythonEnvirons : IEnvirons
  {
    public CPythonEnvirons(CPythonRuntime runtime) { Shared = new CPythonEnviron(runtime); }

    public IEnviron Shared { get; }
    public IEnumerable<IEnviron> QueryEnvirons() => new[] { Shared };
    public IEnviron OfIdentity(string environId) => environId == Shared.Id ? Shared : null;
    public IEnumerable<string> SearchPaths => ((CPythonEnviron)Shared).SearchPaths;
  }

  public sealed class CPythonEnviron : PythonEnviron
  {
    readonly CPythonRuntime m_runtime;

    public CPythonEnviron(CPythonRuntime runtime) { m_runtime = runtime; }

    public override string Id => "default";
    public override string Location => m_runtime.Directory;

    public override bool Contains(PackageSpec pkgSpec) => false;
    public override IPackage QueryPackage(PackageSpec pkgSpec) => null;
    public override IEnumerable<IPackage> QueryPackages() => Enumerable.Empty<IPackage>();
    public override IPackage AddPackage(PackageSpec pkgSpec) => AddPackage(pkgSpec, null);
    public override IPackage AddPackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) =>
      throw new EnvironException($"Package {pkgSpec} can not be installed: no package index can be reached");
    public override IPackage RemovePackage(PackageSpec pkgSpec) => null;
    public override IPackage RemovePackage(PackageSpec pkgSpec, IProgress<ProgressReport> progress) => null;

    public override event EnvironEventHandler<PackagesEventArgs> PackagesAdded { add { } remove { } }
    public override event EnvironEventHandler<PackagesEventArgs> PackagesRemoved { add { } remove { } }
  }
}
