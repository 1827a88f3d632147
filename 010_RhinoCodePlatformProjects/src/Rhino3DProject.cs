using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.Projects.Exceptions;
using RhinoCodePlatform.Projects.Plugin;
using RhinoCodePlatform.Projects.UI;

using System.Reflection;
using System.Xml;

namespace RhinoCodePlatform.Projects;

/// <summary>
/// Represents OOTB Rhino Script Project.
/// </summary>
public class Rhino3DProject : Project<Rhino3DProjectCode, Rhino3DProjectPath, Rhino3DProjectIdentity, Rhino3DProjectSettings, Rhino3DProjectProxyLibraries, ProjectResources>
{
  #region Static

  /// <summary>
  /// Gets the unique name of the target runtime application.
  /// </summary>
  public const string TARGET_APPNAME = "Rhino3D";

  /// <summary>
  /// Constant used to define Windows target build.
  /// </summary>
  public const string TARGET_OS_WINDOWS = "Windows";

  /// <summary>
  /// Constant used to define Windows target build slug.
  /// </summary>
  public const string TARGET_OS_SLUG_WINDOWS = "win";

  /// <summary>
  /// Constant used to define macOS target build.
  /// </summary>
  public const string TARGET_OS_MACOS = "macOS";

  /// <summary>
  /// Constant used to define macOS target build slug.
  /// </summary>
  public const string TARGET_OS_SLUG_MACOS = "mac";

  private static readonly Assembly s_assembly = typeof(Rhino3DProject).Assembly;

  /// <summary>
  /// Gets the first supported Rhino version for this project type.
  /// </summary>
  public const uint FIRST_SUPPORTED_RHINO = 8u;


  /// <summary>
  /// Determines if considered a legacy Rhino 7 plugin host.
  /// </summary>
  public static bool IsLegacyHost(HostSpec host) => IsLegacyHost(host.Version);


  /// <summary>
  /// Determines if considered a legacy Rhino 7 plugin host.
  /// </summary>
  public static bool IsLegacyHost(HostVersionSpec hostVersion) => hostVersion.Major < 8;


  /// <summary>
  /// Try parsing a target spec like Rhino3D (8.*) or Rhino3D (8.*) (Windows)
  /// </summary>
  public static bool TryParseTargetSpec(string targetSpec, out ProjectBuildTarget buildTarget)
  {
    // check for Windows and macOS targets
    var osPart = targetSpec.TrimEnd().TrimEnd(')').TrimEnd();
    if (osPart.EndsWith(TARGET_OS_MACOS) || osPart.EndsWith(TARGET_OS_SLUG_MACOS))
      return TryCreateBuildTarget(new HostVersionSpec(targetSpec), TargetOS.Mac, out buildTarget);
    // The macOS check runs first and matches on the end of the string only (a closing parenthesis
    // around the OS set aside), so a spec ending in both suffixes is taken as macOS. Note that
    // "win" also ends specs such as "...Darwin", which would count as Windows.
    if (osPart.EndsWith(TARGET_OS_WINDOWS)  || osPart.EndsWith(TARGET_OS_SLUG_WINDOWS))
      return TryCreateBuildTarget(new HostVersionSpec(targetSpec), TargetOS.Windows, out buildTarget);

    // With no OS suffix the target covers any OS, for example "Rhino3D (8.*)" gives slug "rh8".
    return TryCreateBuildTarget(new HostVersionSpec(targetSpec), out buildTarget);
  }

  /// <summary>
  /// Tries to create a new <see cref="ProjectBuildTarget"/> with the specified host version and OS target.
  /// </summary>
  /// <param name="versionSpec">The version specification of the host application.</param>
  /// <param name="buildTarget">An output parameter that will contain the created build target if successful.</param>
  /// <returns><see langword="true"/> if the build target was successfully created; otherwise, <see langword="false"/>.</returns>
  public static bool TryCreateBuildTarget(HostVersionSpec versionSpec, out ProjectBuildTarget buildTarget)
  {
    buildTarget = null;

    // A negative Major means the spec did not parse, so no target is made. The casts to uint below
    // are only reached with non-negative values.
    if (versionSpec.Major >= 0)
    {
      // With a minor the target is pinned to it, as in "rh8_11"; without one it covers the whole
      // major, as in "rh8".
      if (versionSpec.Minor >= 0)
      {
        buildTarget = CreateBuildTarget((uint) versionSpec.Major, (uint) versionSpec.Minor);
        return true;
      }

      buildTarget = CreateBuildTarget((uint) versionSpec.Major);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Tries to create a new <see cref="ProjectBuildTarget"/> with the specified host version and OS target.
  /// </summary>
  /// <param name="versionSpec">The version specification of the host application.</param>
  /// <param name="os">The target operating system for the build.</param>
  /// <param name="buildTarget">An output parameter that will contain the created build target if successful.</param>
  /// <returns><see langword="true"/> if the build target was successfully created; otherwise, <see langword="false"/>.</returns>
  public static bool TryCreateBuildTarget(HostVersionSpec versionSpec, TargetOS os, out ProjectBuildTarget buildTarget)
  {
    buildTarget = null;

    if (versionSpec.Major >= 0)
    {
      if (versionSpec.Minor >= 0)
      {
        buildTarget = CreateBuildTarget((uint) versionSpec.Major, (uint) versionSpec.Minor, os);
        return true;
      }

      buildTarget = CreateBuildTarget((uint) versionSpec.Major, os);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Creates a new build target with specified major.
  /// </summary>
  public static ProjectBuildTarget CreateBuildTarget(uint major) =>
    new ProjectBuildTarget($"{TARGET_APPNAME} ({major}.*)",
                           TARGET_APPNAME,
                           new HostVersionSpec(major),
                           TargetOS.Any,
                           TargetArchitecture.Any,
                           $"rh{major}");

  /// <summary>
  /// Creates a new build target with specified target OS and major.
  /// </summary>
  public static ProjectBuildTarget CreateBuildTarget(uint major, TargetOS os)
  {
    // Any OS other than Mac, TargetOS.Any included, is labelled and slugged as Windows. For
    // example, major 8 on Mac gives "Rhino3D (8.* - macOS)" with slug "rh8-mac".
    var osDescr = TargetOS.Mac == os ? TARGET_OS_MACOS : TARGET_OS_WINDOWS;
    var osSlug = TargetOS.Mac == os ? TARGET_OS_SLUG_MACOS : TARGET_OS_SLUG_WINDOWS;

    return new ProjectBuildTarget($"{TARGET_APPNAME} ({major}.* - {osDescr})",
                                  TARGET_APPNAME,
                                  new HostVersionSpec(major),
                                  os,
                                  TargetArchitecture.Any,
                                  $"rh{major}-{osSlug}");
  }

  /// <summary>
  /// Creates a new build target with specified major and minor.
  /// </summary>
  public static ProjectBuildTarget CreateBuildTarget(uint major, uint minor) =>
    new ProjectBuildTarget($"{TARGET_APPNAME} ({major}.{minor})",
                           TARGET_APPNAME,
                           new HostVersionSpec(major, minor),
                           TargetOS.Any,
                           TargetArchitecture.Any,
                           $"rh{major}_{minor}");

  /// <summary>
  /// Creates a new build target with specified target OS, major and minor.
  /// </summary>
  public static ProjectBuildTarget CreateBuildTarget(uint major, uint minor, TargetOS os)
  {
    // For example, 8, 11 and Windows give "Rhino3D (8.11 - Windows)" with slug "rh8_11-win".
    // Non-Mac values fall back to Windows as in the major-only overload.
    var osDescr = TargetOS.Mac == os ? TARGET_OS_MACOS : TARGET_OS_WINDOWS;
    var osSlug = TargetOS.Mac == os ? TARGET_OS_SLUG_MACOS : TARGET_OS_SLUG_WINDOWS;

    return new ProjectBuildTarget($"{TARGET_APPNAME} ({major}.{minor} - {osDescr})",
                                  TARGET_APPNAME,
                                  new HostVersionSpec(major, minor),
                                  os,
                                  TargetArchitecture.Any,
                                  $"rh{major}_{minor}-{osSlug}");
  }


  /// <summary>
  /// Gets the language icon for a specific host.
  /// </summary>
  public static bool TryGetLanguageIcon(HostVersionSpec hostVersion, LanguageSpec spec, out SvgSet image)
  {
    image = null;

    // SVG icons exist only for Rhino 8 and later hosts. Legacy hosts use the sized PNG overload
    // instead.
    if (IsLegacyHost(hostVersion))
      return false;

    var iconName = s_assembly.GetName().Name + ".Plugin.V8.Icons.generic.svg";
    var iconName_dark = s_assembly.GetName().Name + ".Plugin.V8.Icons.generic_dark.svg";
    using var resource1 = s_assembly.GetManifestResourceStream(iconName);
    using var resource2 = s_assembly.GetManifestResourceStream(iconName_dark);
    // Both the light and the dark icon must be embedded. If either one is missing, no icon set is
    // returned.
    if (resource1 is null || resource2 is null)
      return false;
    var source1 = new StreamReader(resource1).ReadToEnd();
    var source2 = new StreamReader(resource2).ReadToEnd();
    var svg = new Svg(source1);
    var svg_dark = new Svg(source2);
    image = new SvgSet(svg, svg_dark);

    return true;
  }


  /// <summary>
  /// Gets the language icon for a specific host.
  /// </summary>
  public static bool TryGetLanguageIcon(HostVersionSpec hostVersion, LanguageSpec spec, out Bitmap bitmap)
  {
    bitmap = null;

    // The resource folder is picked by host generation. Every host below 8 maps to V7 and every
    // other host to V8.
    var v = IsLegacyHost(hostVersion) ? 7 : 8;

    var resourceFileName = $"{s_assembly.GetName().Name}.Plugin.V{v}.Icons.generic.png";
    using var resource = s_assembly.GetManifestResourceStream(resourceFileName);
    if (resource is null) return false;

    using var memory = new MemoryStream();
    resource.CopyTo(memory);

    bitmap = new Bitmap(memory.ToArray(), 24);
    return true;
  }

  /// <summary>
  /// Gets the language icon for a specific host.
  /// </summary>
  public static bool TryGetLanguageIcon(HostVersionSpec hostVersion, LanguageSpec spec, int size, out Bitmap bitmap)
  {
    bitmap = null;

    // This sized lookup serves legacy hosts only. Newer hosts get false and must use the SVG
    // overload.
    if (!IsLegacyHost(hostVersion)) return false;

    var resourceFileName = $"{s_assembly.GetName().Name}.Plugin.V7.Icons.generic_{size}x{size}.png";
    using var resource = s_assembly.GetManifestResourceStream(resourceFileName);
    if (resource is null) return false;
    using var memory = new MemoryStream();
    resource.CopyTo(memory);

    bitmap = new Bitmap(memory.ToArray(), size);
    return true;
  }

  /// <summary>
  /// Encrypts a serialized string to make opening project structure a bit more difficult.
  /// </summary>
  public static string Encrypt(string serialized)
  { 
    // This is plain Base64 and gives no secrecy. Decrypt reverses it exactly.
    return StorageCharData.ToBase64(serialized);
  }

  /// <summary>
  /// Decrypts a string to be deserialized.
  /// </summary>
  public static string Decrypt(string serialized) => StorageCharData.StringFromBase64Chars(serialized);

  /// <summary>
  /// Encrypts a project to be serialized to a string.
  /// </summary>
  public static string EncryptProject<TSerializable>(TSerializable project) where TSerializable : ISerializable
  {
    var serialized = JsonStream.Write(project);
    // The JSON is written first and then Base64-encoded. DecryptProject must undo these two steps
    // in the reverse order.
    var encrytped = Encrypt(serialized);
    return encrytped;
  }

  /// <summary>
  /// Deserializes a an encrypted *.rhproj.
  /// </summary>
  public static TSerializable DecryptProject<TSerializable>(string serialized) where TSerializable : ISerializable
  {
    var decrypted = Decrypt(serialized);
    var loaded = JsonStream.Read<TSerializable>(decrypted);
    return loaded;
  }

  /// <summary>
  /// These are byte-level Base64 helpers, separate from the string Encrypt and Decrypt above.
  /// </summary>
  public static string EncryptData(byte[] data) => Convert.ToBase64String(data);
  public static byte[] DecryptData(string serialized) => Convert.FromBase64String(serialized);
  #endregion

  /// <summary>
  /// The commands path identifier.
  /// </summary>
  public static Guid RhinoCommandsPathId { get; } = new Guid("2F194CFA-FF71-461F-B882-0C5C68A002D2");

  /// <summary>
  /// The grasshopper path identifier.
  /// </summary>
  public static Guid GrasshopperPathId { get; } = new Guid("9A92B0F4-AC5E-4116-A5AF-17C3BA99B5A8");

  /// <summary>
  /// The grasshopper component source identifier.
  /// </summary>
  public static Guid GrasshopperComponentSourceId { get; } = new Guid("DC07F7E5-12CB-40D3-8CC3-A0F3D32C73E2");

  /// <summary>
  /// The grasshopper component category identifier.
  /// </summary>
  public static Guid GrasshopperComponentCategoryId { get; } = new Guid("54B8A584-B746-4854-BE8D-B546B582EA6D");

  /// <summary>
  /// Rhino 8 and later accept commands in any language. Rhino 7 accepts only Grasshopper 1 and
  /// Python 2.
  /// </summary>
  protected static readonly LanguageSpec s_rhpLangSpecs_8 = LanguageSpec.Any;

  protected static readonly LanguageSpec s_rhpLangSpecs_7 = new MultiLanguageSpec(new[] { ScriptSpecs.Grasshopper1, LanguageSpec.Python2 });

  protected static readonly LanguageSpec s_ghaLangSpecs_8 = LanguageSpec.Any;

  protected static readonly LanguageSpec s_ghaLangSpecs_7 = LanguageSpec.Python2;

  /// <summary>
  /// Build target for legacy Rhino 7 projects.
  /// </summary>
  protected static readonly ProjectBuildTarget s_r7Target = new ProjectBuildTarget("Rhino3D (7.*)", "Rhino3D", new HostVersionSpec(7u), TargetOS.Any, TargetArchitecture.Any, "rh7");


  /// <summary>
  /// Gets or sets the boundary host of the project.
  /// </summary>
  public Host Host { get; protected set; } = Host.None;

  /// <summary>
  /// Gets the project identity.
  /// </summary>
  public override Rhino3DProjectIdentity Identity { get; protected set; } = new Rhino3DProjectIdentity();

  /// <summary>
  /// Gets the project settings.
  /// </summary>
  public override Rhino3DProjectSettings Settings { get; protected set; } = new Rhino3DProjectSettings();


  /// <summary>
  /// JSON serialization constructor.
  /// </summary>
  [DataConstructor]
  public Rhino3DProject()
  {
  }


  /// <summary>
  /// Initializes a new instance of a <see cref="Rhino3DProject"/>.
  /// </summary>
  public Rhino3DProject(Guid id, Rhino3DProjectSettings settings) : base(id)
  {
    Settings = settings;
  }


  /// <summary>
  /// Initializes a new instance of a <see cref="Rhino3DProject"/>
  /// </summary>
  public Rhino3DProject(Guid id, Rhino3DProjectSettings settings, IEnumerable<Rhino3DProjectCode> codes) : base(id, codes)
  {
    Settings = settings;
  }


  /// <summary>
  /// Creates a project code when enumerating project codes.
  /// </summary>
  protected override Rhino3DProjectCode CreateCode(ICode code) => new Rhino3DProjectCode(code);


  /// <summary>
  /// Creates a project path when enumerating project paths.
  /// </summary>
  protected sealed override Rhino3DProjectPath CreatePath(Uri uri) => new Rhino3DProjectPath(Id, uri, false, false);


  /// <summary>
  /// The allowed command languages depend on whether the current build target is a legacy host.
  /// </summary>
  public LanguageSpec GetSupportedCommandSpecs()
  {
    if (IsLegacyHost(Settings.BuildTarget.Host))
      return s_rhpLangSpecs_7;

    return s_rhpLangSpecs_8;
  }

  /// <summary>
  /// Component scripts are limited to Python 2 on legacy hosts and to any language otherwise.
  /// </summary>
  public LanguageSpec GetSupportedComponentSpecs()
  {
    if (IsLegacyHost(Settings.BuildTarget.Host))
      return s_ghaLangSpecs_7;

    return s_ghaLangSpecs_8;
  }

  /// <summary>
  /// Gets only runtime commands.
  /// </summary>
  public IEnumerable<Rhino3DCommand> GetCommands()
  {
    // Commands at Utility exposure or above are left out, as are commands whose language does not
    // match the target.
    var supportedSpecs = GetSupportedCommandSpecs();
    // This should let through any runtime and plugin commands.
    // rhp commands are new to this application and not allowed by any other prior apps
    foreach (var rhp in GetCodes().OfType<Rhino3DCommand>().Where(c => c.Exposure < ProjectCodeExposure.Utility).Where(c => supportedSpecs.Matches(c.LanguageSpec)))
      yield return rhp;
  }

  /// <summary>
  /// Only code that will be visible to users.
  /// </summary>
  public IEnumerable<Rhino3DCommand> GetVisibleCommands()
  {
    return GetCommands().Where(c => c.Kind != Rhino3DCommandKind.Hidden);
  }

  public IEnumerable<Rhino3DComponentSource> GetComponentSources()
  {
    // This should let through any Grasshopper components.
    foreach (var ghp in GetCodes().OfType<Rhino3DComponentSource>())
      yield return ghp;
  }

  /// <summary>
  /// Gets only the scripts stored in Grasshopper component sources (*.gha) that match the selected build target.
  /// </summary>
  public IEnumerable<IScriptArchive> GetComponentScripts()
  {
    var supportedSpecs = GetSupportedComponentSpecs();
    foreach (var source in GetComponentSources())
      foreach (var archive in source.GetScripts(supportedSpecs))
        yield return archive;
  }


  /// <exception cref="ProjectBuildException"></exception>
  public override void Build(Host host, ProjectBuildTarget target, IProgress<ProgressReport> progress)
  {
    // Projects saved without a host entry cannot be built. Write only stores "host" when it is not
    // None, so such files load with Host.None.
    if (Host.None == Host)
      throw new ProjectBuildException(Localization.LocalizeString("Project file is saved on Rhino 8.9 or earlier. Please re-save the project in Rhino 8.11 or above", 12));

    // check if the build target is a legacy rhino 7 version
    // filter the build code if needed
    if (IsLegacyHost(target.Host))
    {
      // check that our project only has python commands
      if (GetCodes().Any(c => !LanguageSpec.Python2.Matches(c.LanguageSpec) && !ScriptSpecs.Grasshopper.Matches(c.LanguageSpec)))
        throw new ProjectBuildException(Localization.LocalizeString("Rhino 7 projects can only contain Python 2 or Grasshopper commands", 13));

      // check that our project only has python libraries
      if (Libraries.Any(l => !LanguageSpec.Python2.Matches(l.LanguageSpec)))
        throw new ProjectBuildException(Localization.LocalizeString("Rhino 7 projects can only contain Python 2 libraries", 14));
    }

    // init output progress
    progress.Report(new ProgressReport(0f, Localization.LocalizeString("Preparing project", 15)));

    // create build project
    // use host and build target to get the "content"  
    // save the build project into a dll
    RhinoCode.Logger.Debug("Creating build project");
    // The build works on a separate project copy, so the build commands and the transformed
    // libraries never touch this project.
    var proj = CreateBuildProject(host, target);

    OnBuildBegin(proj);

    // init the rhino builder
    progress.Report(new ProgressReport(0.10f, Localization.LocalizeString("Preparing build path", 16)));
    var pluginBuild = new BuildInfo(host, target, proj);

    RhinoCode.Logger.Debug($"Plugin build version: {pluginBuild.Version}");

    // init the plugin solution
    var pluginSolution = new PluginSolution(pluginBuild, "src");
    var pluginPackager = new PluginPackager();

    // create the rhino plugin
    progress.Report(new ProgressReport(0.20f, Localization.LocalizeString("Preparing plugin assembly", 17)));
    var pluginBuilder = new PluginBuilder(pluginBuild);
    try
    {
      RhinoCode.Logger.Debug("Building Rhino plugin");
      // When there is no command content, NoPluginContentException skips the Rhino plugin and the
      // Grasshopper step still runs. Any other exception stops the build.
      pluginBuilder.Build(out var pluginAssembly, out var pluginManifest, out var compileSources, out var embedIcon);
      pluginPackager.StageFile(pluginBuild, pluginAssembly, PackageSite.root);
      pluginSolution.AddProject(compileSources, embedIcon);
      if (pluginManifest is not null)
        pluginPackager.StageFile(pluginBuild, pluginManifest, PackageSite.root);
    }
    catch (NoPluginContentException)
    {
      // skip cause we really don't have any rhino plugin content
      progress.Report(new ProgressReport(0.21f, Localization.LocalizeString("The are no commands in this project. Skipping Rhino plugin.", 18)));
    }
    catch (Exception)
    {
      // something bad happende
      throw;
    }

    // create grasshopper plugins
    // this is the step to apply a builder for a grasshopper plugin
    progress.Report(new ProgressReport(0.50f, Localization.LocalizeString("Preparing grasshopper plugin assembly", 19)));
    var ghBuilder_gh_legacy = new PluginBuilder_Grasshopper1(pluginBuild);
    try
    {
      RhinoCode.Logger.Debug("Building Grasshopper plugin");
      // This step is skipped on the same terms. A project can yield a Rhino plugin, a Grasshopper
      // plugin, both or neither.
      ghBuilder_gh_legacy.Build(out var ghAssembly_gh, out var compileSources_gh, out var embedIcon_gh);
      pluginPackager.StageFile(pluginBuild, ghAssembly_gh, PackageSite.root);
      pluginSolution.AddProject(compileSources_gh, embedIcon_gh);
    }
    catch (NoPluginContentException)
    {
      // skip cause we really don't have any gha content
      progress.Report(new ProgressReport(0.21f, Localization.LocalizeString("The are no GH components in this project. Skipping Grasshopper 1 plugin.", 20)));
    }
    catch (Exception)
    {
      // something bad happende
      throw;
    }

    // OnBuildEnd runs only after both plugin steps have succeeded and before the resources are
    // staged.
    OnBuildEnd(proj);

    // pack resources
    progress.Report(new ProgressReport(0.60f, Localization.LocalizeString("Adding shared resources", 21)));
    RhinoCode.Logger.Debug("Staging project resources");
    foreach (var resource in proj.Resources)
    {
      pluginPackager.StageFile(pluginBuild, resource);
    }

    // package desktop yak files
    progress.Report(new ProgressReport(0.90f, Localization.LocalizeString("Creating yak package", 22)));
    RhinoCode.Logger.Debug("Creating yak package");
    // The yak package is made only after all the assemblies and resources above have been staged.
    pluginPackager.PackageYak(pluginBuild);
    pluginSolution.Create();

    progress.Report(new ProgressReport(1f, Localization.LocalizeString("Completed", 23)));
  }


  public override void Publish(Host host, ProjectPublishTarget target, IProgress<ProgressReport> progress)
  {
  }


  protected virtual void OnBuildBegin(Rhino3DProject project)
  {
  }

  protected virtual void OnBuildEnd(Rhino3DProject project)
  { 
  }

  /// <summary>
  /// A code counts as contained either by equality or, when it has a URI, by a matching URI.
  /// </summary>
  public override bool ContainsCode(ICode code)
  {
    foreach (var c in GetCodes())
    {
      if (c.Equals(code))
        return true;

      if (c.HasUri() && c.EqualsUri(code))
        return true;
    }

    return false;
  }


  /// <summary>
  /// Creates an intermediate Rhino3DProject that is used to aid Rhino 7 / Rhino 8 writing knowledge to disk.
  /// Typically a new object is created during serialization.
  /// </summary>
  protected virtual Rhino3DProject CreateSerializationProject() => new Rhino3DProject();


  /// <summary>
  /// Creates a loaded RhinoProject that is to be serialized to disk as rhproj. 
  /// Commands are only serialized if they are viewable and runtime.
  /// </summary>
  public virtual Rhino3DProject CreateRhinoProject() =>
    new Rhino3DProject(this.Id, this.Settings, this.GetCodes().OfType<Rhino3DCommand>().Where(c => c.CanExecute && c.Exposure == ProjectCodeExposure.Viewable))
    {
      Host = this.Host,
      Identity = this.Identity,
      Libraries = this.Libraries,
      Resources = CreateRelativeResources()
    };


  /// <summary>
  /// Creates a loaded GH1Project that is to be serialized to disk as rhcproj. 
  /// All components are serialized always.
  /// </summary>
  public virtual Rhino3DProject CreateGrasshopper1Project() =>
    new Rhino3DProject(this.Id, this.Settings)
    {
      Host = this.Host,
      Identity = this.Identity,
      Libraries = this.Libraries,
      Resources = CreateRelativeResources()
    };


  protected Tuple<ILanguageLibrary, CompileReference>[] m_compiledLibReferences;
  protected CompileReference[] m_compiledResReferences;

  /// <summary>
  /// Gets all libraries as compiled <see cref="CompileReference"/>.
  /// Only builds a project library when it is requested once.
  /// </summary>
  /// <param name="pluginType">Current caller type.</param>
  public IEnumerable<Tuple<ILanguageLibrary, CompileReference>> GetLibraryReferences(Type pluginType)
  {
    // quick reject empty engine libraries
    if (m_compiledLibReferences is not null)
      return m_compiledLibReferences;

    if (!Libraries.ToArray().Any())
    {
      m_compiledLibReferences = Array.Empty<Tuple<ILanguageLibrary, CompileReference>>();
      return m_compiledLibReferences;
    }

    // A failure to create the cache folder only logs a warning, and the build then uses the
    // default BuildPath of these options.
    var buildOptions = new LibraryBuildOptions(BuildKind.Debug);
    var libs = Path.GetDirectoryName(pluginType.Assembly.Location);
    var cachePath = PluginPackager.GetSitePath(libs, PackageSite.libs);
    try
    {
      cachePath.EnsureDirectory();
      buildOptions.BuildPath = cachePath;
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Warn($"Error creating libs cache: {cachePath} | {ex}");
    }

    var results = new List<Tuple<ILanguageLibrary, CompileReference>>();
    var name = default(CompileReference);
    foreach (var l in Libraries)
    {
      // A library that fails to build is logged and left out of the results, so the returned list
      // can be shorter than Libraries.
      if (l.TryBuild(buildOptions, out name, out var diagnosis))
      {
        results.Add(new Tuple<ILanguageLibrary, CompileReference>(l, name));
        continue;
      }

      RhinoCode.Logger.Error($"Error building project library {l} | {diagnosis}");
    }

    m_compiledLibReferences = results.ToArray();
    return m_compiledLibReferences;
  }

  /// <summary>
  /// Packs the resources to be relative to the application host.
  /// </summary>
  protected virtual ProjectResources CreateRelativeResources()
  {
    var rels = new ProjectResources();
    foreach (var resource in Resources)
    {
      // Each resource is re-rooted under Base by its title. Two resources with the same title
      // therefore map to the same URI.
      rels.Add(new ProjectResource(resource.Id, new Uri($"{Base}/{resource.Title}")));
    }

    return rels;
  }

  /// <summary>
  /// Gets all resources as compiled <see cref="CompileReference"/>.
  /// Only calculates the resource references when they are requested once.
  /// </summary>
  public virtual IEnumerable<CompileReference> GetAssemblyReferences(Type pluginType)
  {
    // quick reject empty engine resources
    if (m_compiledResReferences is not null)
      return m_compiledResReferences;

    if (!Resources.ToArray().Any())
    {
      m_compiledResReferences = Array.Empty<CompileReference>();
      return m_compiledResReferences;
    }

    var libs = Path.GetDirectoryName(pluginType.Assembly.Location);
    var cachePath = PluginPackager.GetSitePath(libs, PackageSite.shared);

    var name = default(CompileReference);
    var results = new List<CompileReference>();
    foreach (var ar in Resources.Where(r => r.IsAssembly)) // only assemblies for now...
    {
      name = CompileReference.FromPath(Path.Combine(cachePath, ar.Title));
      results.Add(name);
    }

    m_compiledResReferences = results.ToArray();
    return m_compiledResReferences;
  }

  /// <summary>
  /// Creates a Rhino 7 project structure to build.
  /// </summary>
  protected virtual Rhino3DProject CreateBuildProject(Host host, ProjectBuildTarget target)
  {
    // create a folder path to store build result
    var buildPath = MakeBuildPath(target);

    RhinoCode.Logger.Debug($"Build path {buildPath}");

    // create a project to configure as a build project
    var buildPathUri = buildPath.ToUri();
    var settings = new Rhino3DProjectSettings(Settings)
    {
      BuildPath = buildPathUri
    };

    RhinoCode.Logger.Trace($"Project host {host}");
    RhinoCode.Logger.Trace($"Project id {Id}");

    // now sort out libs and resources / instantiate these beasts
    RhinoCode.Logger.Debug("Preparing build libraries");
    var libs = CreateBuildLibraries(target);

    // transform resources
    RhinoCode.Logger.Debug("Creating build resources");
    var res = CreateBuildResources(target, buildPath);

    // loop all project codes and prepare them as build commands
    var buildProject = new Rhino3DProject()
    {
      Host = host,
      Id = Id,
      Identity = this.Identity,
      Settings = settings,
      Libraries = libs,
      Resources = res
    };

    RhinoCode.Logger.Debug($"Creating build commands");
    // Commands and component sources are swapped for their build forms, and every other code is
    // copied as it is.
    foreach (var code in GetCodes())
    {
      if (code is Rhino3DCommand r3dp)
      {
        var name = r3dp.Uri?.ToString() ?? string.Empty;
        RhinoCode.Logger.Trace($"Packing command \"{name}\"");

        // Added as DTO command!
        buildProject.m_codes.Add(r3dp.CreateBuildCommand());
        continue;
      }

      if (code is Rhino3DComponentSource res_dto)
      {
        var name = res_dto.Uri?.ToString() ?? string.Empty;
        RhinoCode.Logger.Trace($"Packing components \"{name}\"");

        // Added as DTO component source with DTO commands!
        buildProject.m_codes.Add(res_dto.CreateBuildComponentSource());
        continue;
      }

      // fallback for any other project codes
      buildProject.m_codes.Add(code);
    }

    return buildProject;
  }


  /// <summary>
  /// Prepares a collection of Resources that should only be used when building.
  /// </summary>
  protected virtual ProjectResources CreateBuildResources(ProjectBuildTarget target, string buildPath)
  {
    // transform resources
    if (IsLegacyHost(target.Host))
    {
      // pack all lang libraries into build project cache site
      var buildCache = PluginPackager.GetSitePath(buildPath, PackageSite.libs);
      RhinoCode.Logger.Debug($"Packing resources for Rhino 7 @ {buildCache}");
      buildCache.EnsureDirectory();
      var buildResources = new ProjectResources();
      foreach (var lib in Libraries)
      {
        RhinoCode.Logger.Trace($"Packing library \"{lib.Name}\"");
        if (lib.TryArchive(buildCache, out var archived))
        {
          RhinoCode.Logger.Trace($"Packed library \"{lib.Name}\" @ {archived}");
          buildResources.Add(archived);
          continue;
        }

        RhinoCode.Logger.Trace($"Error packing library \"{lib.Name}\"");
      }

      return buildResources;
    }

    // For newer hosts the project resources are passed through unchanged.
    return Resources;
  }


  /// <summary>
  /// Create a new build library where each resource is source-based.
  /// </summary>
  protected virtual Rhino3DProjectLibraries CreateBuildLibraries(ProjectBuildTarget target)
  {
    // Rhino 7 is always old school
    if (IsLegacyHost(target.Host))
      return new Rhino3DProjectLibraries();

    // pack all source libraries as build libraries
    var library = new Rhino3DProjectLibraries();
    foreach (var l in Libraries.GetLanguageLibraries())
    {
      RhinoCode.Logger.Trace($"Creating source library \"{l.Name}\"");
      // Only source libraries, or stored libraries that can produce one, are kept. Any other kind
      // is skipped with a trace.
      var source = (l as LanguageSourceLibrary) ?? (l as LanguageStoredLibrary)?.CreateSourceLibrary();
      if (source is null)
      {
        RhinoCode.Logger.Trace($"Error creating source library \"{l.Name}\"");
        continue;
      }

      RhinoCode.Logger.Trace($"Added source library \"{l.Name}\" with {l.GetCodes().Count()} codes");
      library.Add(source);
    }

    return library;
  }

  /// <summary>
  /// Writes the project as JSON when stored as *.rhproj.
  /// </summary>
  protected override StorageData Write(StorageState currentState, StorableSerializerContext context)
  {
    // Only .rhproj targets are serialized. Paths are made relative to the file's folder so the
    // project can be moved together with it.
    if (BaseRhino3DProjectServer.RHProjStorageFilter.Matches(currentState.Uri))
    {
      var projectLocation = currentState.Uri.GetParentUri();
      var o = CreateSerializationProject();
      o.Id = Id;
      o.Settings = Settings;
      o.Identity = Identity;
      o.Libraries = Libraries.ToRelative(projectLocation);
      o.Resources = Resources.ToRelativeResources(projectLocation);
      o.Host = Host;
      o.m_codes = GetCodes().Select(c => (Rhino3DProjectCode)c.ToRelativeCode(projectLocation)).ToHashSet();

      var serialized = JsonStream.Write(o);
      return new StorageCharData(serialized);
    }

    // Any other storage target gets empty data.
    return StorageData.Empty;
  }


  /// <summary>
  /// Reads a buffer and transforms it into a project.
  /// </summary>
  protected override void Read(StorageState currentState)
  {
    var projectLocation = currentState.Uri.GetParentUri();
    var charData = new StorageCharData(currentState.Data);

    // Relative paths are made absolute again against the folder of the file being read, mirroring
    // Write. Codes already loaded are replaced, not merged.
    if (BaseRhino3DProjectServer.RHProjStorageFilter.Matches(currentState.Uri))
    {
      var loaded = DeserializeProject(charData);
      Host = loaded.Host;
      Id = loaded.Id;
      Identity = loaded.Identity;
      Settings = loaded.Settings;
      Libraries = loaded.Libraries.ToAbsolute(projectLocation);
      Resources = loaded.Resources.ToAbsoluteResources(projectLocation);
      m_codes.Clear();
      foreach (var code in loaded.m_codes.Select(c => (Rhino3DProjectCode)c.ToAbsoluteCode(projectLocation)))
        m_codes.Add(code);

      return;
    }

    // Legacy .rhc XML is loaded into this project. A URI that matches neither filter leaves the
    // project unchanged.
    if (BaseRhino3DProjectServer.RHCStorageFilter.Matches(currentState.Uri))
    {
      LoadLegacyProject(projectLocation, charData);
    }
  }

  /// <inheritdoc/>
  protected override ProjectReadOnlyStorageException CreateReadOnlyFilterException(IStorageFilter filter)
  {
    // A read-only *.rhc filter yields a message that points the user to .rhproj.
    if (filter.Description.Contains("*.rhc"))
    {
      return new ProjectReadOnlyStorageException(filter, Localization.LocalizeString("Can not write legacy *.rhc format. Save as *.rhproj", 30));
    }

    return base.CreateReadOnlyFilterException(filter);
  }


  /// <summary>
  /// Deserializes a written project file.
  /// </summary>
  protected virtual Rhino3DProject DeserializeProject(StorageCharData charData)
  {
    return JsonStream.Read<Rhino3DProject>(charData.Characters);
  }


  /// <summary>
  /// Loads the Rhino 7 project.
  /// </summary>
  /// <exception cref="StorageException"></exception>
  protected void LoadLegacyProject(Uri projectUri, StorageCharData data)
  {
    var doc = new XmlDocument();
    doc.LoadXml(data.Characters);

    var root = doc.SelectSingleNode("RhinoScriptCompilerProject");
    // A missing root element is the only structural error. Missing Plugin or Commands sections are
    // skipped quietly.
    if (root == null) throw new StorageException(Localization.LocalizeString("Bad RhinoScriptCompiler project format", 60));

    var plugin = root.SelectSingleNode("Plugin");
    var commands = root.SelectSingleNode("Commands");

    // read plugin settings and description
    if (plugin != null)
    {
      var plugin_name = plugin.SelectSingleNode("PluginName");
      if (plugin_name != null) Identity.Name = plugin_name.InnerText;

      var description = plugin.SelectSingleNode("Description");
      if (description != null) Identity.Description = description.InnerText;

      var url = plugin.SelectSingleNode("URL");
      if (url != null)
      {
        if (url.InnerText.ToUri() is Uri u)
          Identity.Url = u;
      }

      var copyright = plugin.SelectSingleNode("CopyrightMessage");
      if (copyright != null) Identity.Copyright = copyright.InnerText;

      // read author settings
      var email = string.Empty;
      var name = string.Empty;
      var phone = string.Empty;
      var address = string.Empty;
      var country = string.Empty;
      Uri? website = null;

      var author_email = plugin.SelectSingleNode("AuthorEmail");
      if (author_email != null) email = author_email.InnerText;

      var author_name = plugin.SelectSingleNode("AuthorName");
      if (author_name != null) name = author_name.InnerText;

      var author_phone = plugin.SelectSingleNode("AuthorPhone");
      if (author_phone != null) phone = author_phone.InnerText;

      var author_address = plugin.SelectSingleNode("AuthorAddress");
      if (author_address != null) address = author_address.InnerText;

      var author_country = plugin.SelectSingleNode("AuthorCountry");
      if (author_country != null) country = author_country.InnerText;

      var author_website = plugin.SelectSingleNode("AuthorWebsite");
      if (author_website != null)
      {
        if (author_website.InnerText.ToUri() is Uri u)
          website = u;
      }

      var version = plugin.SelectSingleNode("SemanticVersion");
      if (version != null)
      {
        if (Yak.Helpers.VersionNumber.TryParse(version.InnerText, out var ver))
        {
          var major = Convert.ToUInt32(ver.Major);
          var minor = Convert.ToUInt32(ver.Minor);
          var patch = ver.Patch;
          var patchstring = ver.Prerelease;
          var build = ver.Build;

          // A part the parser reports as missing (negative) is left out: the shorter constructors
          // are used then, and only non-negative parts are converted to unsigned.
          var v = build >= 0
            ? new ProjectVersion(major, minor, Convert.ToUInt32(patch), patchstring, Convert.ToUInt32(build))
            : patch >= 0
              ? new ProjectVersion(major, minor, Convert.ToUInt32(patch), patchstring)
              : new ProjectVersion(major, minor);

          Identity.Version = v;
        }
      }

      Identity.Publisher = new PublisherIdentity(email,
                                                name,
                                                null,
                                                phone,
                                                address,
                                                country,
                                                website);

      // min rhino version
      // this is the only solid indicator that we are reading a project for which commands should be compiled against r7
      var minrhino = plugin.SelectSingleNode("MinimumRhinoVersion");
      // Only a readable version string whose major part is exactly 7 retargets the project to
      // Rhino 7; any other value keeps the default build target. new Version throws on text it
      // cannot parse, so a malformed MinimumRhinoVersion stops the whole legacy load.
      if (minrhino is not null && new Version(minrhino.InnerText).Major == 7)
      {
        Settings.BuildTarget = s_r7Target;
      }
    }

    // read commands
    if (commands != null)
    {
      var command_list = commands.SelectNodes("Command");
      if (command_list != null)
      {
        foreach (XmlNode command in command_list)
        {
          var path = command.SelectSingleNode("Path");
          var name = command.SelectSingleNode("Name");
          var type = command.SelectSingleNode("Type");

          if (path is not null)
          {
            // Relative command paths are resolved against the project URI. Commands with no path
            // or an unparsable path are dropped.
            if (path.InnerText.ToUri(UriKind.RelativeOrAbsolute) is Uri u)
            {
              var srcPath = u;
              if (!srcPath.IsAbsoluteUri)
                srcPath = new Uri(projectUri, srcPath);

              var cName = name != null ? name.InnerText : null;

              // Any Type value not listed here, or a missing Type, gives a Normal command.
              Rhino3DCommandKind kind = Rhino3DCommandKind.Normal;
              switch (type?.InnerText)
              {
                case "Hidden":
                  kind = Rhino3DCommandKind.Hidden;
                  break;
                case "Transparent":
                  kind = Rhino3DCommandKind.Transparent;
                  break;
                case "TransparentAndHidden":
                  kind = Rhino3DCommandKind.TransparentAndHidden;
                  break;
              }

              Rhino3DCommand c;
              if (string.IsNullOrEmpty(cName)) c = new Rhino3DCommand(kind, srcPath);
              else c = new Rhino3DCommand(kind, srcPath, cName);

              // Legacy projects ran Python 2, so a generic Python spec is narrowed to Python2.
              if (LanguageSpec.Python.Matches(c.LanguageSpec))
                c.LanguageSpec = LanguageSpec.Python2;

              Add(c);
            }
          }
        }
      }
    }
  }


  /// <exception cref="ProjectBuildException"></exception>
  protected virtual string MakeBuildPath(ProjectBuildTarget target)
  {
    var settingsUri = Settings.GetBuildPathAt(Storage);
    var buildFolder = Path.Combine(settingsUri.ToPath(), target.Slug);

    // The per-target folder is wiped before each build, so no earlier output survives. Any IO
    // failure becomes a ProjectBuildException.
    try
    {
      // delete the folder
      if (Directory.Exists(buildFolder))
        Directory.Delete(buildFolder, true);
      Directory.CreateDirectory(buildFolder);
      return buildFolder;
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error preparing build directory | {ex}");
      throw new ProjectBuildException(Localization.LocalizeString("Error preparing build directory", 24));
    }
  }


  /// <inheritdoc/>
  public override void Read(IReader reader)
  {
    if (reader.TryRead<Host>("host", out var h))
    {
      this.Host = h;
    }

    // Host is read before the base fields. If "host" is absent, Host keeps its current value,
    // which is None on a new instance.
    base.Read(reader);
  }

  /// <inheritdoc/>
  public override void Write(IWriter writer)
  {
    if (Host.None != Host)
      writer.Write("host", Host);

    base.Write(writer);
  }

  #region Grasshopper 1 image sizes

  /// <summary>
  /// Gets the size of the GH1Assembly.ico image.
  /// </summary>
  public static int GH1AssemblyIconSize { get; } = 24;

  /// <summary>
  /// Gets the size of the GH1AssemblyCategory.ico image.
  /// </summary>
  public static int GH1AssemblyCategoryIconSize { get; } = 16;

  /// <summary>
  /// Gets the size of the GH1Command.ico image.
  /// </summary>
  public static int GH1CommandIconSize { get; } = 24;

  /// <summary>
  /// Gets the size of the GH1Component.ico image.
  /// </summary>
  public static int GH1ComponentIconSize { get; } = 24;

  #endregion
}
