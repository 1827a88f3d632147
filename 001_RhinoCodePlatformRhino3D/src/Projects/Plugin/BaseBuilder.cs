/*
 * Compiles a Rhino plugin assembly from generated C# sources, and provides the shared helpers that
 * derived builders use to load version-specific templates and write files under the build path.
 * CompilePlugin gathers .NET Framework 4.8 reference assemblies, System.Runtime, and either NuGet
 * RhinoCommon/Grasshopper libraries or the running Rhino's own assemblies. It can also embed the
 * plugin's SVG icon as an ICO resource. Any failure while resolving references or compiling is
 * logged and surfaced as a ProjectBuildException with a localized message.
 */
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Runtime;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Extensions;

using RhinoCodeLanguages = Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin;

internal abstract class BaseBuilder
{
  #region fields

  private static readonly Assembly s_assembly = typeof(BaseBuilder).Assembly!;
  private static readonly string s_jsonExt = ".json";
  private static readonly string s_imageExt = ".image";

  /// <summary>
  /// File-name suffixes used to pick the needed .NET Framework 4.8 reference assemblies; matching
  /// is case-insensitive on the end of each path.
  /// </summary>
  private static readonly string[] s_referencesAssemblies =
  [
    "mscorlib.dll",
    "System.Core.dll",
    "System.Linq.dll",
    "System.Reflection.dll",
    "System.Runtime.InteropServices.dll",
    "System.Numerics.dll",
    "System.Drawing.dll",
    "System.Drawing.Common.dll",
    "Microsoft.CSharp.dll"
  ];

  protected readonly BuildInfo m_bi;
  private readonly string _sourceJsonPath;
  private readonly string _sourceBmpPath;

  #endregion

  public abstract string Name { get; }

  public BaseBuilder(BuildInfo buildInfo)
  {
    m_bi = buildInfo;
    _sourceJsonPath = Path.Combine(m_bi.Path, s_jsonExt);
    _sourceBmpPath = Path.Combine(m_bi.Path, s_imageExt);
  }

  /// <summary>
  /// Templates are embedded resources grouped by the target's major version. For example, major 8
  /// with "Toolbar.Plugin.xml" resolves "&lt;assembly&gt;.Projects.Plugin.V8.Toolbar.Plugin.xml".
  /// </summary>
  protected string GetTemplateSource(string name)
  {
    var prefix = $"{s_assembly.GetName().Name}.Projects.Plugin.V{m_bi.Target.AppVersion.Major}.{name}";
    using var stream = s_assembly.GetManifestResourceStream(prefix)!;
    using var reader = new StreamReader(stream);
    return reader.ReadToEnd();
  }
  
  /// <summary>
  /// The filename may contain subfolders; they are created before writing, and an existing file is
  /// overwritten.
  /// </summary>
  protected void WriteSource(string filename, string source)
  {
    var path = Path.Combine(m_bi.Path, filename);
    Path.GetDirectoryName(path)!.EnsureDirectory();
    File.WriteAllText(path, source);
  }

  /// <summary>
  /// An icon resource is embedded only when the project image's light variant is an SVG; otherwise
  /// the assembly has no resources.
  /// </summary>
  protected MemoryStream CompilePlugin(string name, IEnumerable<CompileSource> sources)
  {
    var resources = Array.Empty<CompileResource>();
    if (m_bi.Identity.Image.HasImage)
    {
      if (m_bi.Identity.Image.Light is Svg svg)
      {
        var stream = GetPluginIconStream(svg);
        resources = new[]
        {
          new CompileResource($"{name}.Resources.projectIcon.ico", stream)
        };
      }
    }

    // References are produced lazily, so resolution errors from GenerateReferenceAssemblies
    // surface while the compile request is built or run.
    var references = GenerateReferenceAssemblies(m_bi.Target)
      .Select(p => CompileReference.FromPath(p));

    var request = new CSharpCompileRequest(sources, name, references, resources);
    try
    {
      return CSharpCompiler.Compile(request);
    }
    catch (Exception e)
    {
      // The full exception goes only to the log; the caller receives the localized message.
      RhinoCode.Logger.Error($"Error compiling plugin | {e}");
      throw new ProjectBuildException(Rhino.UI.Localization.LocalizeString("Error compiling plugin", 45));
    }
  }

  /// <summary>
  /// Iterator method, so nothing runs until enumeration. Framework libraries come first; Rhino
  /// libraries come from NuGet when both packages resolve, from the running Rhino when the target
  /// major.minor matches it, and are otherwise left out.
  /// </summary>
  private static IEnumerable<string> GenerateReferenceAssemblies(ProjectBuildTarget target)
  {
    var libs = Enumerable.Empty<string>();
    try
    {
      libs = NuGetEnvirons.GetNETFrameworkReferenceAssemblies(4, 8)
        .Where(p => s_referencesAssemblies.Any(n => p.EndsWith(n, StringComparison.InvariantCultureIgnoreCase)));
      libs = libs.Concat(NuGetEnvirons.User
        .AddPackage(new PackageSpec("System.Runtime"))?
        .GetLibraries(TargetRuntime.NETFramework));
    }
    catch (Exception e)
    {
      RhinoCode.Logger.Error($"Error getting netframework reference assemblies | {e}");
      throw new ProjectBuildException(
        string.Format(Rhino.UI.Localization.LocalizeString("Failed getting {0} reference assemblies", 46), "NETFramework"));
    }

    foreach (var lib in libs)
      yield return lib;

    var _ = RhinoApp.Version;
    if (TryGetPackageSpec(target, "RhinoCommon", out var rhinoCommonSpec) &&
        TryGetPackageSpec(target, "Grasshopper", out var grasshopperSpec))
    {
      var rhinoCommons = Enumerable.Empty<string>();
      try
      {
        var rhinoCommonPackage = NuGetEnvirons.User.AddPackage(rhinoCommonSpec);
        var grasshopperPackage = NuGetEnvirons.User.AddPackage(grasshopperSpec);
        rhinoCommons = rhinoCommonPackage.GetLibraries(TargetRuntime.NETFramework);
        rhinoCommons = rhinoCommons.Concat(grasshopperPackage.GetLibraries(TargetRuntime.NETFramework));
        var _version = rhinoCommonPackage.NuGetVersion.Version;
      }
      catch (ProjectBuildException)
      {
        throw;
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error installing nuget package | {e}");
        throw new ProjectBuildException(Rhino.UI.Localization.LocalizeString("Failed getting Rhino NuGet package", 47), e);
      }

      foreach (var lib in rhinoCommons)
        yield return lib;
    }
    else if (target.AppVersion.Major == RhinoApp.Version.Major && target.AppVersion.Minor == RhinoApp.Version.Minor)
    {
      yield return GetNETFrameworkReferenceLibrary(typeof(RhinoApp).Assembly!);
      yield return GetNETFrameworkReferenceLibrary(typeof(Rhino.UI.Toolbar).Assembly!);
      yield return GetNETFrameworkReferenceLibrary(typeof(Grasshopper.Kernel.GH_Document).Assembly!);
      yield return GetNETFrameworkReferenceLibrary(typeof(GH_IO.VersionNumber).Assembly!);
    }
  }

  /// <summary>
  /// A minor version of zero or less asks for the major series. For example, target 8.0 queries
  /// "RhinoCommon==8.*" and pins the first listed version, while target 7.3 uses "RhinoCommon==7.3"
  /// as is. Returns false with a null spec when no versions are found.
  /// </summary>
  private static bool TryGetPackageSpec(ProjectBuildTarget target, string packageName, out PackageSpec packageSpec)
  {
    packageSpec = null;
    var isLatest = target.AppVersion.Minor <= 0;
    var versionString = $"{target.AppVersion.Major}" + (isLatest ? ".*" : $".{target.AppVersion.Minor}");
    var rhinoCommonSpec = new PackageSpec($"{packageName}=={versionString}");
    var versions = NuGetEnvirons.User.GetPackageVersions(rhinoCommonSpec);
    if (versions.Any())
    {
      if (isLatest)
      {
        var version = versions.First();
        packageSpec = new PackageSpec($"{packageName}=={version}");
      }
      else
        packageSpec = rhinoCommonSpec;
      return true;
    }

    return false;
  }

  /// <summary>
  /// On a .NET Core host, maps a loaded assembly to a .NET Framework-compatible path. Mac and Linux
  /// use "&lt;Rhino dir&gt;/ref/net48/&lt;name&gt;.dll"; Windows drops "\netcore" from the
  /// location. Other hosts use the location unchanged.
  /// </summary>
  private static string GetNETFrameworkReferenceLibrary(Assembly assembly)
  {
    var path = HostUtils.RhinoAssemblyDirectory;
    if (RhinoCode.TargetRuntime == TargetRuntime.NETCore)
    {
      var refPath = RhinoCode.TargetOS switch
      {
        TargetOS.Mac or TargetOS.Linux =>
          Path.Combine(path, "ref", "net48", $"{assembly.GetName().Name}.dll"),
        TargetOS.Windows => assembly.Location.Replace("\\netcore", string.Empty),
        _ => assembly.Location
      };

      return refPath;
    }

    return assembly.Location;
  }
  
  /// <summary>
  /// Renders the SVG at 24 and 16 pixels and packs both sizes into a single ICO stream.
  /// </summary>
  private static Stream GetPluginIconStream(Svg svg)
  {
    return svg.ToEtoIcon(new[]
      {
        new Eto.Drawing.Size(24, 24),
        new Eto.Drawing.Size(16, 16)
      })
      .ToICO();
  }
}
