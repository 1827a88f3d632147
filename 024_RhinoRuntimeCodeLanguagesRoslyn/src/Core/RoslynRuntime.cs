using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core {
  /// <summary>Entry point for the Roslyn compile runtime.</summary>
  public class RoslynRuntime : Runtime {
    /// <summary>Add a package to the Roslyn compile runtime.</summary>
    /// <param name="pkgSpec">Specifications of the package to add.</param>
    public override void AddPackage(PackageSpec pkgSpec) {
      // Packages go to the user NuGet environment, so they persist beyond this runtime instance.
      NuGetEnvirons.User.AddPackage(pkgSpec);
    }

    /// <summary>
    /// Nothing is cached here, so resetting has no state to clear.
    /// </summary>
    public override void Reset() { }
  }
}
