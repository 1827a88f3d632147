// Stands in for the scripting runtime's language runtime base: the assemblies every script compiles against and the culture it runs under.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
  public interface IRuntime
  {
    ICollection<CompileReference> References { get; }
    CultureInfo CurrentCulture { get; set; }
    IEnumerable<Assembly> GetGeneratedAssemblies();
    void AddPackage(PackageSpec pkgSpec);
    void Reset();
  }

  public abstract class Runtime : IRuntime
  {
    public ICollection<CompileReference> References { get; protected set; } = new HashSet<CompileReference>();

    public virtual CultureInfo CurrentCulture { get; set; } = CultureInfo.InvariantCulture;

    public virtual IEnumerable<Assembly> GetGeneratedAssemblies() => Enumerable.Empty<Assembly>();

    public abstract void AddPackage(PackageSpec pkgSpec);

    public abstract void Reset();
  }

  /// <summary>An assembly a language's runtime adds to every compile.</summary>
  public sealed class RuntimeAssembly : CompileReference
  {
    public RuntimeAssembly(string path) : base(path) { }

    public RuntimeAssembly(Assembly assembly) : base(assembly.Location) { }
  }
}
