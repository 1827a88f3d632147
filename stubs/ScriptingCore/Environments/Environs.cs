// Stands in for the scripting runtime's package environments of a language: the set of environments, an environment's packages and their events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Environments
{
  public interface IEnvirons
  {
    IEnviron Shared { get; }
    IEnumerable<IEnviron> QueryEnvirons();
    IEnviron OfIdentity(string environId);
    /// <summary>The module search paths of the shared environment (only a Python environment has them).</summary>
    IEnumerable<string> SearchPaths { get; }
  }

  /// <summary>The environments of a language, one of them shared by every code.</summary>
  public abstract class Environs<TEnviron, TPackage> : IEnvirons where TEnviron : IEnviron where TPackage : IPackage
  {
    public abstract string Id { get; }
    public abstract TEnviron Shared { get; }
    public abstract IEnumerable<TEnviron> QueryEnvirons();
    public abstract TEnviron OfIdentity(string environId);
    public abstract TEnviron CreateEnviron(string id);
    public abstract TEnviron CreateEnviron(string id, string location);
    public abstract bool DeleteEnviron(TEnviron environ);
    /// <summary>The packages a code's text asks for.</summary>
    public abstract IEnumerable<PackageSpec> QueryPackageSpecs(string text);

    IEnviron IEnvirons.Shared => Shared;
    IEnumerable<IEnviron> IEnvirons.QueryEnvirons() => QueryEnvirons().Cast<IEnviron>();
    IEnviron IEnvirons.OfIdentity(string environId) => OfIdentity(environId);

    IEnumerable<string> IEnvirons.SearchPaths => (Shared as PythonEnviron)?.SearchPaths ?? System.Linq.Enumerable.Empty<string>();
  }

  public interface IPackage
  {
    string Id { get; }
    string Version { get; }
  }

  /// <summary>A package of the NuGet packages folder.</summary>
  public sealed class NuGetPackage : IPackage
  {
    public string Id { get; }
    public string Version { get; }

    public NuGetPackage(string id, string version)
    {
      Id = id;
      Version = version;
    }
  }

  public sealed class PackagesEventArgs : EventArgs
  {
    public IPackage[] Packages { get; }

    public PackagesEventArgs(params IPackage[] packages) { Packages = packages; }
  }

  public delegate void EnvironEventHandler<TArgs>(IEnviron sender, TArgs args) where TArgs : EventArgs;
}
