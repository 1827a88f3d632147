/*
 * Base for plugin builders that turn one project build into a compiled C# plugin assembly. It
 * reads template sources embedded in its own assembly, picking the V7 or V8 set by target host,
 * and writes generated files under the project's build directory. It then compiles the sources
 * with the project icon embedded. Reference assemblies come from .NET Framework 4.8 reference
 * packs plus RhinoCommon and Grasshopper NuGet packages matching the target host, with a fallback
 * to DLLs found beside this assembly. Failures at each stage are logged in full and rethrown as
 * ProjectBuildException with a localized message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using NuGet.Versioning;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Projects.UI;

namespace RhinoCodePlatform.Projects.Plugin;

/// <summary>
/// Derived builders read m_buildInfo and the identity properties, which the constructor seeds from
/// the project and which subclasses may reassign.
/// </summary>
internal abstract class BaseBuilder
{
  #region constants

  private static readonly Assembly s_assembly = typeof(BaseBuilder).Assembly;

  private static readonly string s_jsonExt = ".json";
  private static readonly string s_imageExt = ".image";

  /// <summary>
  /// File-name suffixes used to pick entries from the .NET Framework 4.8 reference assemblies;
  /// matching is a case-insensitive EndsWith on each full path.
  /// </summary>
  private static readonly string[] s_referencedAssemblies =
  [
    "mscorlib.dll", "System.Core.dll", "System.Linq.dll", "System.Reflection.dll",
    "System.Runtime.InteropServices.dll", "System.Numerics.dll",
    "System.Drawing.dll",
    "System.Drawing.Common.dll", "System.Windows.Forms.dll", "Microsoft.CSharp.dll"
  ];

  #endregion

  #region fields

  private readonly string _sourceJsonPath;
  private readonly string _sourceBmpPath;

  protected readonly BuildInfo m_buildInfo;

  #endregion

  #region properties

  public Guid AssemblyId { get; protected set; }
  public string AssemblyName { get; protected set; }
  public Version AssemblyVersion { get; protected set; }

  #endregion

  #region (con|de)structor

  /// <nodoc />
  public BaseBuilder(BuildInfo buildInfo)
  {
    m_buildInfo = buildInfo;

    _sourceJsonPath = Path.Combine(m_buildInfo.Path, s_jsonExt);
    _sourceBmpPath = Path.Combine(m_buildInfo.Path, s_imageExt);

    // Identity defaults: the assembly Id is the project Id, the name is the project identity name,
    // and the version is the one BuildInfo parsed from the project identity.
    AssemblyId = m_buildInfo.Project.Id;
    AssemblyName = buildInfo.Project.Identity.Name;
    AssemblyVersion = m_buildInfo.Version;
  }

  #endregion

  #region methods

  protected string GetTemplateSource(string name)
  {
    // Hosts that Rhino3DProject.IsLegacyHost reports as legacy use the V7 templates; every other
    // host uses V8.
    var targetHostVer = Rhino3DProject.IsLegacyHost(m_buildInfo.Target.Host) ? 7 : 8;

    // For example, a name of "Foo.cs" on a non-legacy host looks up "<this assembly's
    // name>.Plugin.V8.Foo.cs".
    var resourceName = $"{s_assembly.GetName().Name}.Plugin.V{targetHostVer}.{name}";
    using var stream = s_assembly.GetManifestResourceStream(resourceName);
    using var reader = new StreamReader(stream);
    return reader.ReadToEnd();
  }

  protected void WriteSource(string filename, string source)
  {
    var path = Path.Combine(m_buildInfo.Path, filename);

    // The filename may contain subfolders, so the parent directory is created before writing; an
    // existing file is overwritten.
    Path.GetDirectoryName(path).EnsureDirectory();
    File.WriteAllText(path, source);
  }

  protected void WriteSource(string filename, Stream source)
  {
    var path = Path.Combine(m_buildInfo.Path, filename);

    Path.GetDirectoryName(path).EnsureDirectory();
    using var writer = File.Create(path);

    // The source is rewound first so a stream that was already written or read is copied from its
    // start; this requires a seekable stream.
    source.Seek(0, SeekOrigin.Begin);
    source.CopyTo(writer);
  }

  protected MemoryStream CompilePlugin(string name, IEnumerable<CompileSource> sources, out PluginIcon iconResource)
  {
    iconResource = null;
    var compileResources = Array.Empty<CompileResource>();
    var iconSet = m_buildInfo.Project.Identity.Image.ProjectIcon;
    // The icon is embedded only when the project icon has an image and non-empty ICO bytes;
    // otherwise no resources are passed and iconResource stays null.
    if (iconSet.HasImage && iconSet.ICOData.Length > 0)
    {
      // Two PluginIcon objects wrap separate MemoryStreams over the same bytes, one returned to
      // the caller and one handed to the compiler, so they never share a stream position.
      iconResource = new PluginIcon(name, new MemoryStream(iconSet.ICOData));
      compileResources = new[]
      {
        new PluginIcon(name, new MemoryStream(iconSet.ICOData))
      };
    }

    // GenerateReferenceAssemblies is an iterator, so its package lookups and any
    // ProjectBuildException happen only when this sequence is enumerated, not on this line.
    var assemblies = GenerateReferenceAssemblies(m_buildInfo.Target)
      .Select(p => CompileReference.FromPath(p));

    var request = new CSharpCompileRequest(new BuildOptions(BuildKind.Release), name, sources, assemblies,
      compileResources, true, false);

    try
    {
      return CSharpCompiler.Compile(request);
    }
    catch (Exception e)
    {
      // The full exception goes to the log, while the caller receives only a localized
      // ProjectBuildException.
      RhinoCode.Logger.Error($"Error compiling plugin | {e}");
      throw new ProjectBuildException(Localization.LocalizeString("Error compiling plugin", 1));
    }
  }

  /// <summary>
  /// Yields framework references first, then the System.Runtime package libraries, then the
  /// RhinoCommon and Grasshopper libraries or their local fallback.
  /// </summary>
  protected IEnumerable<string> GenerateReferenceAssemblies(ProjectBuildTarget target)
  {
    var assemblyLocations = Enumerable.Empty<string>();

    try
    {
      var frameworkAssemblies =
        NuGetEnvirons.GetNETFrameworkReferenceAssemblies(4, 8, true)
          .Where(p => s_referencedAssemblies.Any(n => p.EndsWith(n, StringComparison.InvariantCultureIgnoreCase)));
      assemblyLocations = assemblyLocations.Concat(frameworkAssemblies);
      assemblyLocations = assemblyLocations.Concat(NuGetEnvirons.User
        .AddPackage(new PackageSpec("System.Runtime"))?
        .GetLibraries(TargetRuntime.NETFramework));
    }
    catch (Exception e)
    {
      RhinoCode.Logger.Error($"Error getting netframework reference assemblies | {e}");
      throw new ProjectBuildException(
        string.Format(Localization.LocalizeString("Failed getting {0} reference assemblies", 2), "NETFramework")
      );
    }

    // The results are yielded outside the try block because C# does not allow yield return inside
    // a try that has a catch clause.
    foreach (var location in assemblyLocations)
      yield return location;

    var version = m_buildInfo.Host.Version;
    // Both packages must resolve to a spec. If either lookup fails, the local fallback below is
    // tried instead.
    if (TryGetPackageSpec(target, "RhinoCommon", out var coreSpec) &&
        TryGetPackageSpec(target, "Grasshopper", out var guiSpec))
    {
      var nugetAssemblies = Enumerable.Empty<string>();

      try
      {
        var core = NuGetEnvirons.User.AddPackage(coreSpec);
        var gui = NuGetEnvirons.User.AddPackage(guiSpec);
        nugetAssemblies = core.GetLibraries(TargetRuntime.NETFramework);
        nugetAssemblies = nugetAssemblies.Concat(gui.GetLibraries(TargetRuntime.NETFramework));
        version = (HostVersion)core.NuGetVersion.Version;
      }
      catch (ProjectBuildException)
      {
        // Lets an existing ProjectBuildException pass through without being wrapped a second time.
        throw;
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error installing nuget package | {e}");
        throw new ProjectBuildException(Localization.LocalizeString("Failed getting Rhino NuGet package", 3), e);
      }

      foreach (var location in nugetAssemblies)
        yield return location;
    }
    else if (target.Host.Version.Major == version.Major)
    {
      // This fallback runs only when the target's major version equals the running host's major.
      // For example, target 8.x on host 8.y yields these four paths, while target 7 on host 8
      // yields nothing more. A path is an empty string when the DLL is not found.
      yield return GetNETFrameworkReferenceLibrary("RhinoCommon.dll");
      yield return GetNETFrameworkReferenceLibrary("Rhino.UI.dll");

      yield return GetNETFrameworkReferenceLibrary("Plug-ins/Grasshopper/Grasshopper.dll");
      yield return GetNETFrameworkReferenceLibrary("Plug-ins/Grasshopper/GH_IO.dll");
    }
  }

  private static bool TryGetPackageSpec(ProjectBuildTarget target, string packageName,
    out PackageSpec packageSpec)
  {
    packageSpec = null;
    // A minor of 0 or less means a wildcard query. For example, host 8.0 queries
    // "RhinoCommon==8.*" and pins the first listed version. Host 8.4 queries "RhinoCommon==8.4"
    // and returns that spec unchanged.
    var fetchExactVersion = target.Host.Version.Minor <= 0;
    var targetVersion = $"{target.Host.Version.Major}" + (fetchExactVersion ? ".*" : $".{target.Host.Version.Minor}");
    var nugetVersionSpec = new PackageSpec(packageName + "==" + targetVersion);
    RhinoCode.Logger.Debug($"Getting nuget packages: {nugetVersionSpec}");
    var availablePackages = NuGetEnvirons.User.GetPackageVersions(nugetVersionSpec);
    if (availablePackages.Any())
    {
      if (fetchExactVersion)
      {
        var version = availablePackages.First();
        packageSpec = new PackageSpec($"{packageName}=={version}");
      }
      else
      {
        packageSpec = nugetVersionSpec;
      }

      return true;
    }
    else
    {
      // No matching versions: the query is logged and the caller gets false with a null spec.
      RhinoCode.Logger.Error($"Failed getting nuget packages: {nugetVersionSpec}");
      return false;
    }
  }

  /// <summary>
  /// Resolves a library path relative to the directory of this assembly.
  /// </summary>
  private static string GetNETFrameworkReferenceLibrary(string assemblyPath)
  {
    var pluginAssemblyLocation = Path.GetDirectoryName(s_assembly.Location);

    // Mono on Linux or Mac returns the bundled ref/net48 path by file name alone, without checking
    // that it exists. Mono targeting Windows falls through to the normal lookup.
    if (RhinoCode.TargetRuntime == TargetRuntime.Mono)
    {
      switch (RhinoCode.TargetOS)
      {
        // The exotic scenario of mono where the targeted platform is Windows
        case TargetOS.Windows:
          break;
        case TargetOS.Linux:
        case TargetOS.Mac:
          // if host process is mono, use the bundled net48 reference assemblies
          return Path.Combine(pluginAssemblyLocation, "ref", "net48", Path.GetFileName(assemblyPath));
      }
    }
    
    // Check plugin location first
    var fileName = Path.Combine(pluginAssemblyLocation, assemblyPath);
    // The lookup tries the plugin directory first, then its parent directory, and returns an empty
    // string if neither holds the file.
    if(File.Exists(fileName)) return fileName;

    // Else, try the parent folder of the plugin location
    fileName = Path.Combine(Path.GetDirectoryName(pluginAssemblyLocation), assemblyPath);
    if (File.Exists(fileName)) return fileName;
    
    // Ok, give up.
    return string.Empty;
  }

  #endregion
}
