/*
 * Models a Rhino plug-in project: it keeps Rhino commands and Grasshopper component sources as
 * codes, exposes them as a virtual folder tree, saves and loads them as JSON or legacy XML, and
 * builds them into a Yak package for a chosen Rhino version. The tree is rebuilt on demand from
 * the code list: the root holds a Commands folder and a Components folder, each component source
 * holds group folders, and group paths carry a "source=" query that points back at their source.
 * Building clones the project into a build-ready copy, runs the plug-in and Grasshopper builders,
 * stages their outputs and resources, then writes the package and a solution. Component sources
 * are file-watched only while project events are enabled, and the add, remove and event hooks keep
 * that watching in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml;
using Eto.Forms;
using Grasshopper;
using NuGet.Versioning;
using Rhino;
using RhinoCodePlatform.Rhino3D.GH;
using RhinoCodePlatform.Rhino3D.Projects.Plugin;
using RhinoCodePlatform.Rhino3D.Pyramid;
using RhinoCodePlatform.Rhino3D.Themes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using Yak.Helpers;


namespace RhinoCodePlatform.Rhino3D.Projects;

/// <summary>
/// Most folder paths are static and shared by every instance, while codes, libraries and resources
/// are held per project by the base class.
/// </summary>
internal sealed class Rhino3DProject : Project<Rhino3DCode, ProjectSettings>, IFastLibrary
{
    /// <summary>
    /// Used as the application name of every build target and as the prefix of target titles, such
    /// as "Rhino3D (8.*)".
    /// </summary>
    const string APPNAME = "Rhino3D";

    /// <summary>
    /// Languages allowed for commands when targeting Rhino 8 or later; set to any language by the
    /// static constructor.
    /// </summary>
    static readonly LanguageSpec s_rhpLangSpecs_8;
    /// <summary>
    /// Languages allowed for commands when targeting Rhino 7: Grasshopper and Python 2.
    /// </summary>
    static readonly MultiLanguageSpec s_rhpLangSpecs_7;

    /// <summary>
    /// Languages used to read scripts out of component sources for Rhino 8 or later; any language.
    /// </summary>
    static readonly LanguageSpec s_ghaLangSpecs_8;
    /// <summary>
    /// Languages used to read scripts out of component sources for Rhino 7: Python 2 only.
    /// </summary>
    static readonly MultiLanguageSpec s_ghaLangSpecs_7;

    /// <summary>
    /// Build target applied when a legacy project declares a minimum Rhino major of 7.
    /// </summary>
    static readonly ProjectBuildTarget s_r7Target;
    /// <summary>
    /// The single publish target, returned by PublishTargets and used in the default settings.
    /// </summary>
    static readonly ProjectPublishTarget s_yakPublishTarget;

    /// <summary>
    /// The default build target follows the running Rhino major, so under Rhino 8 it is titled
    /// "Rhino3D (8.*)" with slug "rh8", runs on any OS and architecture, and matches the wildcard
    /// target made by GetRhinoBuildTargets.
    /// </summary>
    public override ProjectSettings Settings { get; protected set; } = new(
        new ProjectBuildTarget(
            $"{APPNAME} ({Rhino.RhinoApp.Version.Major}.*)",
            APPNAME,
            new(Rhino.RhinoApp.Version.Major),
            TargetOS.Any,
            TargetArchitecture.Any,
            $"rh{Rhino.RhinoApp.Version.Major}"),
        s_yakPublishTarget);


    /// <summary>
    /// Parameterless constructor for the serializer; Deserialize and MakeBuildProject also use it
    /// and then fill members through initializers.
    /// </summary>
    [DataConstructor]
    public Rhino3DProject() { }

    public Rhino3DProject(Guid id) : base(id) { }

    public Rhino3DProject(Guid id, IEnumerable<Rhino3DCode> codes) : base(id, codes) { }


    /// <summary>
    /// Lowest Rhino major that GetBuildTargets walks down to from the running version; Rhino 7
    /// targets are added separately and capped.
    /// </summary>
    public const uint FIRST_SUPPORTED_RHINO = 8;

    public override IPlatform Platform => Rhino3DPlatform.Instance;

    /// <summary>
    /// Commands folder used in the tree when the build target major is 8; it accepts any language.
    /// </summary>
    private static ProjectPath CommandsPath { get; }
    /// <summary>
    /// Commands folder used when the build target major is not 8; it limits languages to the Rhino
    /// 7 set.
    /// </summary>
    private static ProjectPath CommandsPathR7 { get; }
    /// <summary>
    /// Folder holding Grasshopper component sources; Add(path, code) only accepts Grasshopper code
    /// here.
    /// </summary>
    private static ProjectPath ComponentsPath { get; }


    // Grasshopper Components and Source

    public IEnumerable<IScript> GetComponentScripts()
    {
        // The language filter follows the project's build target, so a Rhino 7 target yields only
        // Python 2 scripts from each source.
        var languageSpec = GetComponentLanguageSpecs();

        // Scripts are produced lazily, source by source, so a caller that stops early does not
        // read later sources.
        foreach (var source in GetComponentSources())
        {
            foreach (var script in source.GetScripts(languageSpec))
                yield return script;
        }
    }

    // IFastLibrary

    bool IFastLibrary.IsExpanded(ILibraryPath path)
    {
        // Only the three fixed folders report as already expanded; source and group folders are
        // always expanded on request.
        return path.Equals(CommandsPath) || path.Equals(CommandsPathR7) || path.Equals(ComponentsPath);
    }

    /// <summary>
    /// Forwards with no filter, so both Expand overloads share one code path.
    /// </summary>
    void IFastLibrary.Expand(ILibraryPath path)
    {
        ((IFastLibrary)this).Expand(path, null);
    }

    /// <summary>
    /// Only component source folders need work on expand, because their group folders depend on
    /// Grasshopper being loaded; every other path is ignored.
    /// </summary>
    void IFastLibrary.Expand(ILibraryPath path, ILibraryFilter filter)
    {
        // Source folders are recognised by their URI being a Grasshopper archive.
        if (path is ProjectPath projectPath && IsComponentSourcePath(projectPath))
        {
            // Checks whether the component server is currently loading before starting a load of
            // Grasshopper.
            if (Instances.IsComponentServer)
            {
                // do not trigger load since this can cause failures when the component server and GH are loaded concurrently.
                // this check can be removed when component server disposal does not conflict with gh loads
                return;
            }

            // The load is marshalled to the UI thread with a blocking Invoke, so Expand returns
            // only after the load call has run.
            Application.Instance.Invoke(() => TriggerGrasshopperLoad());
        }
    }

    /// <summary>
    /// Nothing is released on collapse, since the tree is recomputed from the code list each time.
    /// </summary>
    void IFastLibrary.Reduce(ILibraryPath path)
    {
    }


    /// <summary>
    /// Code added without a path always becomes a normal Rhino command, whatever its language.
    /// </summary>
    public override Rhino3DCode Add(ICode code)
    {
        // Wrapping in a command gives the code the Normal command kind; the other kinds only come
        // from legacy projects.
        var command = new Rhino3DCommand(Rhino3DCommandKind.Normal, code);
        // Added under the project lock, which also raises OnCodeAdded for the new code.
        LockAndAdd(command);
        return command;
    }

    /// <summary>
    /// Code added to the Components folder becomes a component source; code added to any other
    /// path, including the Commands folder, becomes a normal command.
    /// </summary>
    public override Rhino3DCode Add(ProjectPath path, ICode code)
    {
        if (ComponentsPath.Equals(path))
        {
            // Only Grasshopper code may sit under Components; anything else there is rejected with
            // a ProjectException.
            if (RhinoCodePlatform.Rhino3D.Languages.Grasshopper1.GrasshopperSpec.Matches(code.LanguageSpec))
            {
                // The new source starts being watched from OnCodeAdded if events are enabled.
                var source = new Rhino3DComponentSource(code);
                LockAndAdd(source);
                return source;
            }

            throw new ProjectException(Localization.LocalizeString("Only Grasshopper scripts are supported.", 58));
        }

        return Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, code));
    }

    /// <summary>
    /// Only component sources can be removed by path; the fixed folders and other paths throw a
    /// ProjectException.
    /// </summary>
    public override bool Remove(ProjectPath path)
    {
        // A source path that matches no current source returns false instead of throwing.
        if (IsComponentSourcePath(path))
        {
            var source = GetComponentSourceAtPath(path);
            if (source is not null)
            {
                // Removal by id goes through the base class, which raises OnCodeRemoved and so
                // stops the source's watcher.
                Remove(source.Id);
                return true;
            }

            return false;
        }

        throw new ProjectException(Localization.LocalizeString("Can not delete builtin path", 59));
    }

    /// <summary>
    /// Only the root is listed at top level; its children come from TraversePaths.
    /// </summary>
    protected override IEnumerable<ProjectPath> GetPaths()
    {

        // rhino commands are not shown in project, since they are root-level
        yield return m_rootPath;
    }

    /// <summary>
    /// Walks one level of the virtual tree: root, then Components, then each source; a group path
    /// or any unknown path yields nothing here, and group contents come from TraverseCodes.
    /// </summary>
    protected override IEnumerable<ProjectPath> TraversePaths(ProjectPath path)
    {
        // The root is matched by URI, not by full path equality.
        if (path.Uri.Equals(m_rootUri))
        {
            // Root folder contents: Commands, Components, Libraries
            if (Settings.BuildTarget.AppVersion.Major == 8)
                yield return CommandsPath;
            else
                yield return CommandsPathR7;

            yield return ComponentsPath;
        }
        else if (path.Equals(ComponentsPath))
        {
            // Components folder contents: Sources
            foreach (var sourcePath in GetComponentSourcePaths())
                yield return sourcePath;
        }
        else if (IsComponentSourcePath(path))
        {
            // Source folder contents: Component Groups
            foreach (var groupPath in GetComponentSourceGroupPaths(path))
                yield return groupPath;
        }
    }

    /// <summary>
    /// Either commands folder lists every command in the project, so both show the same commands
    /// regardless of target.
    /// </summary>
    protected override IEnumerable<Rhino3DCode> TraverseCodes(ProjectPath path)
    {
        if (path.Equals(CommandsPath) || path.Equals(CommandsPathR7))
            return GetCodes().OfType<Rhino3DCommand>();
        // Group paths list the components of one group; every other path, including source
        // folders, has no direct codes.
        if (IsGroupPath(path))
            return GetComponentsAt(path);

        return [];
    }


    /// <summary>
    /// Any build target major other than 8 uses the Rhino 7 spec, so only Python 2 scripts are read
    /// from sources then.
    /// </summary>
    private LanguageSpec GetComponentLanguageSpecs() =>
        Settings.BuildTarget.AppVersion.Major == 8 ? s_ghaLangSpecs_8 : s_ghaLangSpecs_7;

    /// <summary>
    /// Filters the project's codes down to component sources; called again on every use, so it
    /// always reflects the current list.
    /// </summary>
    private IEnumerable<Rhino3DComponentSource> GetComponentSources() => GetCodes().OfType<Rhino3DComponentSource>();

    private IEnumerable<ProjectPath> GetComponentSourcePaths()
    {
        // Each source path reuses the source's own URI, which IsComponentSourcePath and
        // GetComponentSourceAtPath rely on to find the source again.
        return GetComponentSources().Select(c => new ProjectPath(
            Rhino3DTheme.GrasshopperComponentSourceId,
            c.Uri,
            c.LanguageSpec,
            false));
    }

    /// <summary>
    /// Builds one folder per distinct group name found in a source's scripts.
    /// </summary>
    private IEnumerable<ProjectPath> GetComponentSourceGroupPaths(ProjectPath path)
    {
        // A set is used because many scripts share a group, and equal paths collapse to one entry.
        var groups = new HashSet<ProjectPath>();

        var source = GetComponentSourceAtPath(path);
        if (source is not null)
        {
            var languageSpec = GetComponentLanguageSpecs();

            foreach (var component in source.GetScripts(languageSpec))
            {
                // For a source titled "Lib" with group "Curves", the URI reads
                // "Components/Lib/Curves/?source=" followed by the source URI; the query is what
                // IsGroupPath and GetComponentSourceAtPath look for.
                var uri = new Uri($"{ComponentsPath.Uri}{source.Uri.GetEndpointTitle()}/{component.Group}/?source={source.Uri}", UriKind.Relative);
                var groupPath = new ProjectPath(Rhino3DTheme.GrasshopperComponentGroupId, uri, true);

                groups.Add(groupPath);
            }
        }

        return groups;
    }

    /// <summary>
    /// Accepts either a source path, whose URI is the source URI itself, or a group path, whose
    /// source URI sits after "source=".
    /// </summary>
    private Rhino3DComponentSource GetComponentSourceAtPath(ProjectPath path)
    {
        var uriStr = path.Uri.ToString();
        // Keeps only the text after the first '=' and before any second one, so a group URI ending
        // in "?source=lib.ghx" becomes "lib.ghx" before the comparison.
        if (uriStr.Contains("source="))
            uriStr = uriStr.Split('=')[1];

        // Returns null when no source has that URI string.
        return GetComponentSources().FirstOrDefault(c => ((c.Uri).ToString() == uriStr));
    }

    /// <summary>
    /// Lazily yields a fresh Rhino3DComponent for each script in the path's group; nothing is
    /// yielded when the endpoint has an extension or the source is gone.
    /// </summary>
    private IEnumerable<Rhino3DCode> GetComponentsAt(ProjectPath path)
    {
        if (string.IsNullOrEmpty(path.Uri.GetEndpointExt()))
        {
            // The group name is the last URI segment without its trailing slash, such as "Curves",
            // and must equal a script's Group exactly.
            var group = path.Uri.GetEndpointTitleNoSeparator();
            var code = GetComponentSourceAtPath(path);
            if (code is not null)
            {
                var languageSpec = GetComponentLanguageSpecs();
                foreach (var c in code.GetScripts(languageSpec).Where(s => group == s.Group).Select(s => new Rhino3DComponent(code, s)))
                    yield return c;
            }
        }
    }

    private bool IsComponentSourcePath(ProjectPath path)
    {
        // Decided from the URI alone, so a path can count as a source path even when no matching
        // source is loaded.
        return RhinoCodePlatform.Rhino3D.Languages.Grasshopper1.IsGrasshopperArchive(path.Uri);
    }

    private bool IsGroupPath(ProjectPath path)
    {
        // Relies on the "source=" query that only GetComponentSourceGroupPaths puts into URIs.
        return path.Uri.ToString().Contains("source=");
    }


    /// <summary>
    /// Base handling runs first, then a component source starts watching its file only while events
    /// are on; OnEventsEnabled starts any sources added while they were off.
    /// </summary>
    protected override void OnCodeAdded(Rhino3DCode code)
    {
        base.OnCodeAdded(code);

        if (Events && code is Rhino3DComponentSource source)
        {
            source.BeginWatch();
        }
    }

    /// <summary>
    /// Watching always stops on removal, whether or not events are enabled.
    /// </summary>
    protected override void OnCodeRemoved(Rhino3DCode code)
    {
        base.OnCodeRemoved(code);

        if (code is Rhino3DComponentSource source)
        {
            source.EndWatch();
        }
    }

    /// <summary>
    /// Turning events on starts watching every current source, matching what OnCodeAdded would have
    /// done.
    /// </summary>
    protected override void OnEventsEnabled()
    {
        base.OnEventsEnabled();

        foreach (var source in GetCodes().OfType<Rhino3DComponentSource>())
        {
            source.BeginWatch();
        }
    }

    /// <summary>
    /// Turning events off stops every watcher; OnEventsEnabled starts them again later.
    /// </summary>
    protected override void OnEventsDisabled()
    {
        base.OnEventsDisabled();

        foreach (var source in GetCodes().OfType<Rhino3DComponentSource>())
        {
            source.EndWatch();
        }
    }


    // Project Serialization and Deserialization

    protected override StorageData Serialize(StorageState state)
    {
        // Only project files matching the project storage filter are written; any other URI
        // produces empty data.
        if (Rhino3DPlatform.RHProjStorageFilter.Matches(state.Uri))
        {
            // Code and resource URIs are made relative to the folder holding the project file so
            // the saved file can be moved with its folder.
            var projectLocation = state.Uri.GetParentUri();
            var relativeCodes = this.GetCodes().Select(c => (Rhino3DCode)c.ToRelativeCode(projectLocation));
            // A temporary copy is serialized so the live project keeps its absolute URIs.
            var project = new Rhino3DProject(Id, relativeCodes)
            {
                Identity = Identity,
                Settings = Settings,
                Libraries = new ProjectLibraries(this, Libraries),
                Resources = new ProjectResources(this, Resources.Select(r => r.ToRelativeResource(projectLocation))),
            };

            var data = RhinoCodeJson.Serialize(project);

            return new StorageCharData(data);
        }

        return StorageData.Empty;
    }

    /// <summary>
    /// The storage filter of the URI picks the format: JSON project files or legacy XML projects;
    /// any other URI leaves the project unchanged.
    /// </summary>
    protected override void Deserialize(StorageState state)
    {
        var projectLocation = state.Uri.GetParentUri();
        var data = new StorageCharData(state.Data);

        if (Rhino3DPlatform.RHProjStorageFilter.Matches(state.Uri))
        {
            var project = RhinoCodeJson.Deserialize<Rhino3DProject>(data.Characters);
            // Id, identity and settings are taken from the loaded copy, while libraries and
            // resources are rebuilt with this project as their owner.
            Id = project.Id;
            Identity = project.Identity;
            Settings = project.Settings;

            Libraries = new ProjectLibraries(this, project.Libraries);
            // Resources are made absolute again against the project file's folder, reversing
            // Serialize.
            Resources = new ProjectResources(this, project.Resources.Select(r => r.ToAbsoluteResource(projectLocation)));

            // Codes are replaced directly rather than through Add, and OnCodeAdded is called for
            // each so component sources start watching when events are on.
            m_codes.Clear();
            foreach (var code in project.m_codes.Select(c => (Rhino3DCode)c.ToAbsoluteCode(projectLocation)))
            {
                m_codes.Add(code);
                OnCodeAdded(code);
            }
        }

        else if (Rhino3DPlatform.RHCStorageFilter.Matches(state.Uri))
        {
            // load legacy data
            LoadLegacyProject(projectLocation, data);
        }
    }

    /// <summary>
    /// Reads a legacy compiler project: every plugin field is optional and kept only when its node
    /// exists, and each command with a Path node becomes a command code.
    /// </summary>
    private void LoadLegacyProject(Uri projectUri, StorageCharData data)
    {
        var xml3 = new XmlDocument();
        xml3.LoadXml(data.Characters);

        // The root element must be named RhinoScriptCompilerProject; any other document is
        // rejected with a StorageException.
        var projNode = xml3.SelectSingleNode("RhinoScriptCompilerProject");
        if (projNode is null)
        {
            throw new StorageException(Localization.LocalizeString("Bad RhinoScriptCompiler project format", 60));
        }

        var pluginNode = projNode.SelectSingleNode("Plugin");
        var commandsNode = projNode.SelectSingleNode("Commands");

        if (pluginNode is not null)
        {
            var nameNode = pluginNode.SelectSingleNode("PluginName");
            if (nameNode is not null)
            {
                Identity.Name = nameNode.InnerText;
            }

            var descrNode = pluginNode.SelectSingleNode("Description");
            if (descrNode is not null)
            {
                Identity.Description = descrNode.InnerText;
            }

            var authNameNode = pluginNode.SelectSingleNode("AuthorName");
            if (authNameNode is not null)
            {
                Identity.Publisher.Name = authNameNode.InnerText;
            }

            var authEmailNode = pluginNode.SelectSingleNode("AuthorEmail");
            if (authEmailNode is not null)
            {
                Identity.Publisher.Email = authEmailNode.InnerText;
            }

            var authPhoneNode = pluginNode.SelectSingleNode("AuthorPhone");
            if (authPhoneNode is not null)
            {
                Identity.Publisher.Phone = authPhoneNode.InnerText;
            }

            var authAddressNode = pluginNode.SelectSingleNode("AuthorAddress");
            if (authAddressNode is not null)
            {
                Identity.Publisher.Address = authAddressNode.InnerText;
            }

            var authCountryNode = pluginNode.SelectSingleNode("AuthorCountry");
            if (authCountryNode is not null)
            {
                Identity.Publisher.Country = authCountryNode.InnerText;
            }

            var authWebsiteNode = pluginNode.SelectSingleNode("AuthorWebsite");
            if (authWebsiteNode is not null)
            {
                // The website is applied only when the text converts to a URI; otherwise the
                // publisher URL is left as it was.
                var authWebsite = StorageExtensions.ToUri(authWebsiteNode.InnerText);
                if (authWebsite is not null)
                {
                    Identity.Publisher.Url = authWebsite;
                }
            }

            var websiteNode = pluginNode.SelectSingleNode("URL");
            if (websiteNode is not null)
            {
                var projWebsite = websiteNode.InnerText.ToUri();
                if (projWebsite is not null)
                {
                    Identity.Url = projWebsite;
                }
            }

            var copyrightNode = pluginNode.SelectSingleNode("CopyrightMessage");
            if (copyrightNode is not null)
            {
                Identity.Copyright = copyrightNode.InnerText;
            }

            var projVersionNode = pluginNode.SelectSingleNode("SemanticVersion");
            if (projVersionNode is not null)
            {
                var semanticVersion = projVersionNode.InnerText;
                // Text the parser rejects leaves the identity version unchanged.
                if (VersionNumber.TryParse(semanticVersion, out var version))
                {
                    // Major and minor always exist after a successful parse and are converted to
                    // unsigned values for ProjectVersion.
                    var major = Convert.ToUInt32(version.Major);
                    var minor = Convert.ToUInt32(version.Minor);
                    var patch = version.Patch;
                    var prerelease = version.Prerelease;
                    var build = version.Build;

                    // A missing build or patch is reported by the parser as -1, so the shorter
                    // constructors are used when those parts are absent.
                    var identityVersion = build >= 0
                        ? new ProjectVersion(major, minor, Convert.ToUInt32(patch), prerelease, Convert.ToUInt32(build))
                        : patch >= 0
                            ? new ProjectVersion(major, minor, Convert.ToUInt32(patch), prerelease)
                            : new ProjectVersion(major, minor);

                    Identity.Version = identityVersion;
                }
            }

            var minRhinoVersionNode = pluginNode.SelectSingleNode("MinimumRhinoVersion");
            if (minRhinoVersionNode is not null)
            {
                var minRhinoVersion = minRhinoVersionNode.InnerText;
                // Only a major of 7 changes the build target to the Rhino 7 one; other majors keep
                // the default target for the running Rhino.
                var version = new Version(minRhinoVersion);
                if (version.Major == 7)
                    Settings.BuildTarget = s_r7Target;
            }
        }

        // Commands are added in document order through Add, so each one raises OnCodeAdded.
        if (commandsNode is not null)
        {
            var commandNodes = commandsNode.SelectNodes("Command");
            if (commandNodes is not null)
            {
                foreach (XmlNode commandNode in commandNodes)
                {
                    var pathNode = commandNode.SelectSingleNode("Path");
                    var nameNode = commandNode.SelectSingleNode("Name");
                    var typeNode = commandNode.SelectSingleNode("Type");

                    // A command with no Path node is skipped.
                    if (pathNode is not null)
                    {
                        var commandUriStr = pathNode.InnerText;
                        var resolvedUri = commandUriStr.ToUri(UriKind.RelativeOrAbsolute);
                        if (resolvedUri is not null)
                        {
                            // NOTE: make projects relative if needed,
                            // this is because we don't store a local path for the project anymore, only a st:// uri
                            var commandUri = resolvedUri;
                            if (!commandUri.IsAbsoluteUri)
                            {
                                // A relative command path is resolved against the project file's
                                // folder, so "cmds/Foo.py" next to the project becomes an absolute
                                // URI inside that folder.
                                commandUri = new Uri(projectUri, commandUri);
                            }

                            var commandName = nameNode?.InnerText;
                            // A missing Type node or an unrecognised value keeps the Normal kind.
                            var commandKind = Rhino3DCommandKind.Normal;
                            switch (typeNode?.InnerText)
                            {
                                case "Hidden":
                                    commandKind = Rhino3DCommandKind.Hidden;
                                    break;

                                case "Transparent":
                                    commandKind = Rhino3DCommandKind.Transparent;
                                    break;

                                case "TransparentAndHidden":
                                    commandKind = Rhino3DCommandKind.TransparentAndHidden;
                                    break;
                            }

                            // An absent or empty Name uses the constructor without a name.
                            var rhCommand = string.IsNullOrEmpty(commandName)
                                ? new Rhino3DCommand(commandKind, commandUri)
                                : new Rhino3DCommand(commandKind, commandUri, commandName);

                            // NOTE: avoid promoting legacy python commands to using CPython
                            if (LanguageSpec.Python.Matches(rhCommand.LanguageSpec))
                                rhCommand.LanguageSpec = LanguageSpec.Python2;

                            Add(rhCommand);
                        }
                    }
                }
            }
        }
    }

    #region Build
    /// <summary>
    /// Calling ToList inside the try forces the lazy NuGet queries to run here, so a failure is
    /// logged and yields an empty list instead of surfacing later in the caller.
    /// </summary>
    public override IEnumerable<ProjectBuildTarget> BuildTargets
    {
        get
        {
            try
            {
                return GetBuildTargets().ToList();
            }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error querying build targets from NuGet | {e}");
                return [];
            }

        }
    }

    /// <summary>
    /// Walks from the running Rhino major down to the first supported major, then appends Rhino 7
    /// targets.
    /// </summary>
    private IEnumerable<ProjectBuildTarget> GetBuildTargets()
    {
        var major = (uint)Rhino.RhinoApp.Version.Major;
        // The loop ends once the major drops below the first supported version; running Rhino 8
        // gives only the Rhino 8 targets here.
        while (major >= FIRST_SUPPORTED_RHINO)
        {
            foreach (var target in GetRhinoBuildTargets(major))
                yield return target;

            major--;
        }
        // Also list some of the most recent Rhino 7 builds
        foreach (var target in GetRhinoBuildTargets((uint)7).Take(10))
            yield return target;
    }

    /// <summary>
    /// Yields a wildcard target for any OS and one for the current OS, then a pair for each
    /// RhinoCommon minor version found in the user's NuGet environment.
    /// </summary>
    private IEnumerable<ProjectBuildTarget> GetRhinoBuildTargets(uint major)
    {
        var os = RhinoCode.TargetOS;
        // Any OS other than macOS is labelled and slugged as Windows.
        var osExt = RhinoCode.TargetOS == TargetOS.MacOS ? "macOS" : "Windows";
        var osSlugExt = RhinoCode.TargetOS == TargetOS.MacOS ? "mac" : "win";

        yield return new ProjectBuildTarget($"{APPNAME} ({major}.*)", APPNAME, new(major), TargetOS.Any, TargetArchitecture.Any, $"rh{major}");
        // On Windows with major 8 this is titled "Rhino3D (8.* - Windows)" with slug "rh8-win".
        yield return new ProjectBuildTarget($"{APPNAME} ({major}.* - {osExt})", APPNAME, new(major), os, TargetArchitecture.Any, $"rh{major}-{osSlugExt}");

        var packages =  NuGetEnvirons.User.GetPackageVersions(new PackageSpec($"RhinoCommon=={major}"));
        // Versions are taken in the reverse of the order the package query returns them.
        foreach (var version in packages.Reverse())
        {
            // Minor version 0 gets no targets of its own; it remains covered by the wildcard
            // targets.
            if (version.Minor != 0)
            {
                // For version 8.4 the slugs are "rh8_4" and, on Windows, "rh8_4-win".
                yield return new ProjectBuildTarget($"{APPNAME} ({major}.{version.Minor})", APPNAME, new(major, (uint)version.Minor), TargetOS.Any, TargetArchitecture.Any, $"rh{major}_{version.Minor}");
                yield return new ProjectBuildTarget($"{APPNAME} ({major}.{version.Minor} - {osExt})", APPNAME, new(major, (uint)version.Minor), os, TargetArchitecture.Any, $"rh{major}_{version.Minor}-{osSlugExt}");
            }

        }
    }
    #endregion

    #region Publish

    public override IEnumerable<ProjectPublishTarget> PublishTargets
    {
        get
        {
            yield return s_yakPublishTarget;
        }
    }

    /// <summary>
    /// Validates the target, builds a prepared clone, runs the plug-in and Grasshopper builders,
    /// stages their outputs and resources, then writes the Yak package and a solution, reporting
    /// progress from 0 to 1.
    /// </summary>
    public override void Build(ProjectBuildTarget target, IProgress<ProgressReport> progress)
    {
        // check for a valid build configuration

        if (target.AppVersion.Major == 7)
        {
            // throw if the user is trying to build r7 from a project containing r8-only command features
            if (Codes.Any(c => !LanguageSpec.Python2.Matches(c.LanguageSpec) && !RhinoCodePlatform.Rhino3D.Languages.Grasshopper1.GrasshopperSpec.Matches(c.LanguageSpec)))
                throw new ProjectBuildException(Localization.LocalizeString("Rhino 7 projects can only contain Python 2 or Grasshopper commands", 61));

            // Libraries are checked separately from codes, and for Rhino 7 they must all be Python
            // 2.
            if (Libraries.Any(l => !LanguageSpec.Python2.Matches(l.LanguageSpec)))
                throw new ProjectBuildException(Localization.LocalizeString("Rhino 7 projects can only contain Python 2 libraries", 76));
        }

        progress.Report(new ProgressReport(0, Localization.LocalizeString("Preparing project", 62)));
        // Making the build project clears and recreates the target's build folder before any
        // builder runs.
        var buildProject = MakeBuildProject(target);

        // Grasshopper must be running before building when the project has component sources,
        // since the Grasshopper builder relies on it.
        if (GetComponentSources().Any())
        {
            EnsureGrasshopperLoaded();
        }

        progress.Report(new ProgressReport(0.1f, Localization.LocalizeString("Preparing build path", 63)));

        // The build info and the solution both refer to the prepared clone, not to this project.
        var buildInfo = new BuildInfo(target, buildProject);
        var buildSolution = new PluginSolution(buildInfo, "src/");
        var packager = new PluginPackager();

        // main code/common assemblies for version

        progress.Report(new ProgressReport(0.2f, Localization.LocalizeString("Preparing plugin assembly", 64)));
        var pluginBuilder = new PluginBuilder(buildInfo, buildProject);
        // A failed plug-in build stages nothing and adds nothing to the solution, and the build
        // continues with the Grasshopper assembly.
        if (pluginBuilder.TryBuild(out var pluginFile, out var stubFile, out var pluginCompiles))
        {
            packager.StageFile(buildInfo, pluginFile, PackageSite.root);
            buildSolution.AddProject(pluginCompiles);

            // The stub file is optional and staged only when the builder produced one.
            if (stubFile is not null)
            {
                packager.StageFile(buildInfo, stubFile, PackageSite.root);
            }
        }

        // also add the grasshopper plugin assembly
        progress.Report(new ProgressReport(0.5f, Localization.LocalizeString("Preparing grasshopper plugin assembly", 65)));
        var grassBuilder = new PluginBuilder_Grasshopper1(buildInfo, buildProject);
        // The Grasshopper assembly is optional in the same way; with no output it is simply not
        // staged.
        if (grassBuilder.TryBuild(out var grassFile, out var grassCompiles))
        {
            packager.StageFile(buildInfo, grassFile, PackageSite.root);
            buildSolution.AddProject(grassCompiles);
        }

        // add shared resources
        progress.Report(new ProgressReport(0.6f, Localization.LocalizeString("Adding shared resources", 66)));
        // Staged from the build project's resources, which for Rhino 7 are the library archives
        // made by MakeBuildResources.
        foreach (var resource in buildProject.Resources)
        {
            packager.StageFile(buildInfo, resource);
        }

        progress.Report(new ProgressReport(0.9f, Localization.LocalizeString("Creating yak package", 67)));

        // compress into a yak package
        packager.PackageYak(buildInfo);

        // create the vs solution
        buildSolution.Create();

        progress.Report(new ProgressReport(1, Localization.LocalizeString("Completed", 68)));
    }

    public override void Publish(ProjectPublishTarget target, IProgress<ProgressReport> progress)
    {
    }


    // Yak Packaging

    /// <summary>
    /// Creates a clone of this project such that it can be serialized as the projects yak prereq.
    /// This projects uris are made relative and build paths are stripped.
    /// </summary>
    /// <returns>
    /// A clone of this project with yak-compliant members.
    /// </returns>
    internal Rhino3DProject MakePluginProject()
    {
        // Only commands that can both execute and be published are carried into the clone;
        // component sources and other codes are left out.
        return new Rhino3DProject(Id, Codes.OfType<Rhino3DCommand>().Where(c => c.CanExecute && c.CanPublish))
        {
            Identity = Identity,
            Settings = Settings,
            Libraries = MakeRelativeLibraries(),
            Resources = MakeRelativeResources(),
        };
    }

    /// <summary>
    /// Builds a clone with no codes at all, keeping only identity, settings, libraries and
    /// resources.
    /// </summary>
    internal Rhino3DProject MakeGH1PluginProject()
    {
        return new Rhino3DProject(Id)
        {
            Identity = Identity,
            Settings = Settings,
            Libraries = MakeRelativeLibraries(),
            Resources = MakeRelativeResources(),
        };
    }

    /// <summary>
    /// Creates a deep array copy of the library references necessary to
    /// build and execute system language commands and resolve
    /// system language library dependencies at run time.
    /// </summary>
    /// <returns>
    /// A Unique enumeration of compile references and the rcp language library they compile.
    /// </returns>
    private Tuple<ILanguageLibrary, CompileReference>[] libraryReferences;

    /// <summary>
    /// Builds each project library into the libs site beside the plug-in assembly and pairs it with
    /// its compile reference; libraries that fail to build are logged and left out.
    /// </summary>
    internal IEnumerable<Tuple<ILanguageLibrary, CompileReference>> MakeLibraryReferences(Type pluginType)
    {
        if (libraryReferences is not null)
            return libraryReferences;

        var buildPath = Path.GetDirectoryName(pluginType.Assembly.Location);
        var path = PluginPackager.GetSitePath(buildPath, PackageSite.libs);
        // The libs folder is created before building so builders can write into it.
        path.EnsureDirectory();

        var buildOptions = new BuildOptions(BuildKind.Commit)
        {
            BuildPath = path,
        };

        // build languages
        var references = new List<Tuple<ILanguageLibrary, CompileReference>>();
        foreach (var library in Libraries)
        {
            if (library.TryBuild(buildOptions, out var reference, out var diagnostics))
            {
                references.Add(new(library, reference));
            }
            else
            {
                RhinoCode.Logger.Error($"Error building project library {library} | {diagnostics}");
            }
        }

        libraryReferences = references.ToArray();
        return libraryReferences;
    }

    /// <summary>
    /// Filled on the first call to MakeAssemblyReferences and reused afterwards.
    /// </summary>
    private CompileReference[] assemblyReferences;

    /// <summary>
    /// Turns every assembly resource into a compile reference under the shared site beside the
    /// plug-in assembly, named by the resource title; the files are not checked for existence here.
    /// </summary>
    internal IEnumerable<CompileReference> MakeAssemblyReferences(Type pluginType)
    {
        if (assemblyReferences is not null)
            return assemblyReferences;

        var buildPath = Path.GetDirectoryName(pluginType.Assembly.Location);
        var path = PluginPackager.GetSitePath(buildPath, PackageSite.shared);
        var references = new List<CompileReference>();

        foreach (var resource in Resources.Where(r => r.IsAssembly))
        {
            references.Add(CompileReference.FromPath(Path.Combine(path, resource.Title)));
        }

        assemblyReferences = references.ToArray();
        return assemblyReferences;
    }

    internal ProjectLibraries MakeRelativeLibraries()
    {
        return new ProjectLibraries(this, Libraries);
    }

    /// <summary>
    /// Each resource becomes a URI of the form Base/Id/Title, so two resources with the same title
    /// stay apart by their ids.
    /// </summary>
    internal ProjectResources MakeRelativeResources()
    {
        var resources = new ProjectResources(this);
        foreach (var library in Resources)
        {
            resources.Add(new ProjectResource(new Uri($"{Base}/{library.Id}/{library.Title}")));
        }
        return resources;
    }

    /// <summary>
    /// Makes a clone for one target: a fresh build folder, settings pointing at it, target-specific
    /// libraries and resources, and a copy of every code.
    /// </summary>
    private Rhino3DProject MakeBuildProject(ProjectBuildTarget target)
    {
        var buildPath = MakeBuildPath(target);

        // Settings are copied so setting the build path does not change this project's settings.
        var buildSettings = new ProjectSettings(Settings)
        {
            BuildPath = buildPath.ToUri(),
        };

        var buildProject = new Rhino3DProject()
        {
            Id = Id,
            Identity = Identity,
            Settings = buildSettings,
            Libraries = MakeBuildLibraries(target),
            Resources = MakeBuildResources(target, buildPath),
        };

        foreach (var code in GetCodes())
        {
            if (code is Rhino3DCommand command)
            {
                // Commands are re-created through the copy constructor with the flag set to true;
                // component sources and other codes are added as the same instances.
                buildProject.m_codes.Add(new Rhino3DCommand(command, true));
            }
            else
            {
                buildProject.m_codes.Add(code);
            }
        }

        return buildProject;
    }

    /// <summary>
    /// For Rhino 8 each library is carried as source, either as is or converted from a language
    /// library; libraries that are neither are dropped. Other majors get no libraries and rely on
    /// archived resources instead.
    /// </summary>
    private ProjectLibraries MakeBuildLibraries(ProjectBuildTarget target)
    {
        if (target.AppVersion.Major == 8)
        {
            ProjectLibraries buildLibraries = new(this);
            foreach (var library in Libraries)
            {
                var sourceLibrary = library as LanguageSourceLibrary
                    ?? (library as LanguageLibrary)?.CreateSourceLibrary();

                if (sourceLibrary is not null)
                    buildLibraries.Add(sourceLibrary);
            }

            return buildLibraries;
        }

        return new ProjectLibraries(this);
    }

    private ProjectResources MakeBuildResources(ProjectBuildTarget target, string buildPath)
    {
        // For Rhino 7 the resources are replaced by an archive of every library that can be
        // archived into the libs site; the project's own resources are not carried over.
        if (target.AppVersion.Major == 7)
        {
            var site = PluginPackager.GetSitePath(buildPath, PackageSite.libs);

            // NOTE: we need to temporarily archive all language libraries which we can not unravel into source
            var buildResources = new ProjectResources(this);
            foreach (var library in Libraries)
            {
                if (library.TryArchive(site, out var archivePath))
                {
                    buildResources.Add(archivePath);
                }
            }
            return buildResources;
        }

        // Other majors reuse the project's resources unchanged.
        return Resources;
    }

    /// <summary>
    /// The folder is the project's build path joined with the target slug, such as ".../rh8-win",
    /// and is deleted and recreated so no output from an earlier build remains.
    /// </summary>
    private string MakeBuildPath(ProjectBuildTarget target)
    {
        var basePath = Path.Combine(Settings.GetBuildPathAt(Storage).ToPath(), target.Slug);
        try
        {
            if (Directory.Exists(basePath))
                Directory.Delete(basePath, true);
            Directory.CreateDirectory(basePath);

            return basePath;
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error preparing build directory | {e}");
            throw new ProjectBuildException(Localization.LocalizeString("Error preparing build directory", 69));
        }
    }
    #endregion

    #region Serialization

    /// <summary>
    /// JSON output is Base64 encoded, and Deserialize reverses both steps in the opposite order.
    /// </summary>
    public static string Serialize(Rhino3DProject project) => RhinoCodeJson.Serialize(project).ToBase64();
    public static Rhino3DProject Deserialize(string serialized) => RhinoCodeJson.Deserialize<Rhino3DProject>(serialized.StringFromBase64Chars());

    #endregion

    #region GH Utils

    /// <summary>
    /// Blocks the calling thread until the UI-thread work finishes, which lasts until the document
    /// server exists, checked every 500 milliseconds.
    /// </summary>
    private static void EnsureGrasshopperLoaded()
    {
        // We need to cause grasshopper to fully load at least the component server before trying to build/publish lib plugin
        // this code will force a Grasshopper instance to 'load' as GH was not running during build.

        Application.Instance.InvokeAsync(() =>
        {
            TriggerGrasshopperLoad();
            while (!Instances.IsDocumentServer)
            {
                System.Threading.Thread.Sleep(500);
            }
        }).GetAwaiter().GetResult();
    }

    private static void TriggerGrasshopperLoad()
    {
        // Banner display is switched off in both directions before the loading UI is torn down.
        Instances.AutoHideBanner = false;
        Instances.AutoShowBanner = false;

        Instances.ComponentServer.DestroyLoadingUI();
    }

    #endregion

    /// <summary>
    /// Runs once before first use and sets every static spec, target and folder path; the instance
    /// Settings initializer reads the publish target set here.
    /// </summary>
    static Rhino3DProject()
    {
        s_rhpLangSpecs_8 = LanguageSpec.Any;
        s_rhpLangSpecs_7 = new MultiLanguageSpec()
        {
            RhinoCodePlatform.Rhino3D.Languages.Grasshopper1.Grasshopper1Spec,
            LanguageSpec.Python2,
        };

        s_ghaLangSpecs_8 = LanguageSpec.Any;
        s_ghaLangSpecs_7 = new MultiLanguageSpec() {
            LanguageSpec.Python2,
        };

        s_r7Target = new ProjectBuildTarget("Rhino3D (7.*)", APPNAME, new(7), TargetOS.Any, TargetArchitecture.Any, "rh7");
        s_yakPublishTarget = new ProjectPublishTarget(Localization.LocalizeString("TelteRa Yak Server", 54));

        // NOTE: these must be at 'Root 0' Go to ProjectPath and ensure RootCount = 0
        CommandsPath = new ProjectPath(Rhino3DTheme.RhinoCommandsPathId, new Uri($"{Localization.LocalizeString("Commands", 55)}/", UriKind.Relative), s_rhpLangSpecs_8, true);
        // Both command folders share one theme id and a localized "Commands" title, but use
        // different language specs.
        CommandsPathR7 = new ProjectPath(Rhino3DTheme.RhinoCommandsPathId, new Uri($"{Localization.LocalizeString("Commands", 56)}/", UriKind.Relative), s_rhpLangSpecs_7, true);
        // The Components folder accepts only the Grasshopper spec, which matches the check in
        // Add(path, code).
        ComponentsPath = new ProjectPath(Rhino3DTheme.GrasshopperPathId, new Uri($"{Localization.LocalizeString("Components", 57)}/", UriKind.Relative), RhinoCodePlatform.Rhino3D.Languages.Grasshopper1.Grasshopper1Spec, true);
    }
}
