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
    /// <summary>Installs the package; the folder it is installed in.</summary>
    string AddPackage(RuntimePackage package);
    void Reset();
    /// <summary>Loads the runtime's modules again (those its codes imported).</summary>
    void Reload();
    /// <summary>Whether the runtime hands a list input to its scripts as its own list type.</summary>
    bool CanMarshLists { get; }
    /// <summary>A converter that turns a list into the runtime's own list, each item through the item converter.</summary>
    IParamValueConverter CreateListMarshaller(IParamValueConverter itemConverter);
  }

  public abstract class Runtime : IRuntime
  {
    public virtual bool CanMarshLists => false;

    public virtual IParamValueConverter CreateListMarshaller(IParamValueConverter itemConverter) => throw new NotSupportedException();

    public ICollection<CompileReference> References { get; protected set; } = new HashSet<CompileReference>();

    public virtual CultureInfo CurrentCulture { get; set; } = CultureInfo.InvariantCulture;

    public virtual IEnumerable<Assembly> GetGeneratedAssemblies() => Enumerable.Empty<Assembly>();

    public abstract void AddPackage(PackageSpec pkgSpec);

    public virtual void AddPackage(RuntimePackage package) => throw new NotSupportedException();

    string IRuntime.AddPackage(RuntimePackage package)
    {
      AddPackage(package);
      return GetPackagePath(package);
    }

    /// <summary>The folder the package is installed in.</summary>
    protected virtual string GetPackagePath(RuntimePackage package) => throw new NotSupportedException();

    public abstract void Reset();

    /// <summary>A runtime that keeps no modules between runs has nothing to reload.</summary>
    public virtual void Reload() { }
  }

  /// <summary>A package already at hand (a folder or archive) to add to a runtime, or a package file carried as a resource of an assembly.</summary>
  public sealed class RuntimePackage
  {
    readonly Assembly m_assembly;
    readonly string m_resource;

    public Uri Location { get; }
    public string Id { get; }
    /// <summary>The version of the assembly that carries the package.</summary>
    public Version Version { get; }

    public RuntimePackage(Uri location) { Location = location; }

    /// <summary>The architecture the package is built for.</summary>
    public TargetArchitecture Architecture { get; }

    public RuntimePackage(string id, Assembly assembly, string resource, TargetArchitecture architecture) : this(id, assembly, resource)
    {
      Architecture = architecture;
    }

    public RuntimePackage(string id, Assembly assembly, string resource)
    {
      Id = id;
      Version = assembly.GetName().Version;
      m_assembly = assembly;
      m_resource = resource;
    }

    /// <summary>Writes the resource to a new temporary folder; fails when the assembly does not carry it.</summary>
    public ExtractResult Extract()
    {
      using (var stream = m_assembly?.GetManifestResourceStream(m_resource))
      {
        if (stream is null)
          return new ExtractResult(null);
        var folder = System.IO.Path.Combine(RhinoCode.TempDirectory, Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        var path = System.IO.Path.Combine(folder, m_resource);
        using (var file = System.IO.File.Create(path))
          stream.CopyTo(file);
        return new ExtractResult(new PackageFile(Id, path));
      }
    }
  }

  /// <summary>An assembly a language's runtime adds to every compile.</summary>
  public sealed class RuntimeAssembly : CompileReference
  {
    public RuntimeAssembly(string path) : base(path) { }

    public RuntimeAssembly(Assembly assembly) : base(assembly.Location) { }
  }
}
