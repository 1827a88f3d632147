/*
 * Supplies Roslyn with XML documentation for .NET runtime assemblies when the target runtime is
 * .NET Core. GetProvider hands out a Provider only for assemblies in the running runtime's
 * directory. Each Provider reads DocsPath, which is searched once under s_lock and cached, then
 * asks the per-path cached DocFile for that assembly's XML. When the member is not documented
 * there, it retries the assemblies that forward the member's type. Install adds the matching
 * reference pack through NuGet and clears the search flag so that the next lookup searches again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Threading;

using Microsoft.CodeAnalysis;

using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
    /// <summary>
    /// Resolves .NET runtime member documentation from <c>Microsoft.NETCore.App.Ref</c>,
    /// which ships an XML doc file for each runtime assembly.
    /// </summary>
    /// <remarks>
    /// Documentation is resolved lazily, one XML file per runtime assembly, read on first lookup.
    /// </remarks>
    internal static class RuntimeDocumentation
    {
        /// <summary>
        /// Used both as the folder name under a dotnet root's packs directory and, lowercased, as
        /// the folder in the NuGet global packages cache.
        /// </summary>
        private const string REF_PACK_ID = "Microsoft.NETCore.App.Ref";

        /// <summary>
        /// The directory holding the core library's assembly; GetProvider matches against it, and
        /// ReadForwarders loads dlls from it.
        /// </summary>
        private static readonly string s_runtimePath = Path.GetDirectoryName(typeof(object).Assembly.Location);

        // Keyed by case-insensitive path; each file is created once and kept.
        private static readonly ConcurrentDictionary<string, DocFile> s_docFiles = new ConcurrentDictionary<string, DocFile>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Type full names mapped to the documented runtime assemblies that forward them.
        /// Used when a member is not documented in its own assembly's doc file.
        /// </summary>
        private static readonly Lazy<Dictionary<string, string[]>> s_forwarders = new Lazy<Dictionary<string, string[]>>(ReadForwarders);

        /// <summary>
        /// Guards s_searched and s_docsPath together, so a reset from Install cannot interleave
        /// with a search in DocsPath.
        /// </summary>
        private static readonly object s_lock = new object();
        /// <summary>
        /// A null search result is cached as well, so a missing pack is not searched for again
        /// until Install clears this flag.
        /// </summary>
        private static bool s_searched;
        private static string s_docsPath;

        /// <summary>
        /// True when the runtime should have documentation available but the pack is not installed.
        /// </summary>
        public static bool IsMissing => RhinoCode.TargetRuntime == TargetRuntime.NETCore && DocsPath is null;

        /// <summary>
        /// Returns documentation support for an implicit reference, or null when the assembly is not a
        /// .NET runtime assembly.
        /// </summary>
        public static DocumentationProvider GetProvider(string assemblyPath)
        {
            // Returning null leaves Roslyn with no documentation for the reference.
            if (RhinoCode.TargetRuntime is not TargetRuntime.NETCore)
                return null;
            // Directories are compared case-insensitively; for example, System.Linq.dll in the
            // runtime folder gets a Provider keyed "System.Linq".
            if (!string.Equals(Path.GetDirectoryName(assemblyPath), s_runtimePath, StringComparison.OrdinalIgnoreCase))
                return null;
            return new Provider(Path.GetFileNameWithoutExtension(assemblyPath));
        }

        /// <summary>
        /// Installs the runtime's matching reference pack in the current environment.
        /// </summary>
        public static void Install()
        {
            // Version.ToString(3) keeps major.minor.build, so runtime 8.0.4 requests the reference
            // pack at exactly 8.0.4.
            var package = new PackageSpec($"{REF_PACK_ID}=={Environment.Version.ToString(3)}");
            try
            {
                RhinoCode.Logger.Info($"Installing {package}");
                NuGetEnvirons.User.AddPackage(package);
            }
            catch (EnvironException ex)
            {
                // A failed install is only logged, and the search flag is still cleared below.
                RhinoCode.Logger.Warn($"Error installing {package}, .NET runtime members have no docs | {ex.Message}");
            }
            // Forces the next DocsPath read to search again so that a newly installed pack is
            // found.
            lock (s_lock)
                s_searched = false;
        }

        private static string DocsPath
        {
            get
            {
                lock (s_lock)
                {
                    if (!s_searched)
                    {
                        // FindDocsPath may return null, and that result is stored and counted as
                        // searched.
                        s_docsPath = FindDocsPath();
                        s_searched = true;
                    }
                    return s_docsPath;
                }
            }
        }

        private static string FindDocsPath()
        {
            var runtime = Environment.Version;
            // For example, runtime 8.0.4 gives "net8.0", the folder name under each pack's ref
            // directory.
            var tfm = $"net{runtime.Major}.{runtime.Minor}";
            // Three levels above the runtime directory, which is the dotnet root in the usual
            // shared/Microsoft.NETCore.App/<version> layout.
            var deployed = Path.GetFullPath(Path.Combine(s_runtimePath, "..", "..", ".."));
            // All candidate roots are merged before ranking, so root order only decides ties
            // between equally ranked versions.
            return FindDocsPath
            (
                InstalledDotNetPaths()
                    .Prepend(deployed)
                    .Select(p => Path.Combine(p, "packs", REF_PACK_ID))
                    .Append(Path.Combine(NuGetEnviron.NuGetGlobalPackagesPath, REF_PACK_ID.ToLowerInvariant())),
                runtime,
                tfm
            );
        }

        private static IEnumerable<string> InstalledDotNetPaths()
        {
            var dotnetRoot = Environment.GetEnvironmentVariable("DOTNET_ROOT");
            // An empty DOTNET_ROOT is treated the same as an unset one.
            if (!string.IsNullOrEmpty(dotnetRoot))
                yield return dotnetRoot;
            if (RhinoCode.TargetOS is TargetOS.Mac)
                yield return "/usr/local/share/dotnet";
            yield return Path.Combine(RhinoCode.UserProfile, ".dotnet");
        }

        private static string FindDocsPath(string packPath, Version runtime, string tfm) =>
            FindDocsPath(new[] { packPath }, runtime, tfm);

        /// <summary>
        /// Each existing pack folder's subfolders are read as versions, and a candidate is
        /// &lt;version&gt;/ref/&lt;tfm&gt;. It is kept only if major and minor match the runtime
        /// and System.Runtime.xml exists. For runtime 8.0.4 with 8.0.2, 8.0.4 and 8.0.10 present,
        /// 8.0.4 wins on matching build. Without 8.0.4, the highest version, 8.0.10, wins. With no
        /// candidates, the result is null.
        /// </summary>
        private static string FindDocsPath(IEnumerable<string> packPaths, Version runtime, string tfm) =>
            packPaths
                .Where(Directory.Exists)
                .SelectMany(Directory.GetDirectories)
                .Select(d =>
                {
                    // Folders whose names fail to parse keep a null version and are dropped by the
                    // next filter.
                    Version.TryParse(Path.GetFileName(d), out var version);
                    return (Version: version, Path: Path.Combine(d, "ref", tfm));
                })
                .Where(p => p.Version is not null
                         && p.Version.Major == runtime.Major && p.Version.Minor == runtime.Minor
                         && File.Exists(Path.Combine(p.Path, "System.Runtime.xml")))
                .OrderByDescending(p => p.Version.Build == runtime.Build) // Prefer matching the deployed patch level.
                .ThenByDescending(p => p.Version)
                .Select(p => p.Path)
                .FirstOrDefault();

        /// <summary>
        /// For each XML file in DocsPath that has a same-named dll in the runtime directory,
        /// records every type the dll forwards. The map goes from type full name to the names of
        /// the forwarding assemblies. A type forwarded by several assemblies lists all of them in
        /// file enumeration order.
        /// </summary>
        private static Dictionary<string, string[]> ReadForwarders()
        {
            var builder = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            foreach (var path in Directory.GetFiles(DocsPath, "*.xml"))
            {
                var name = Path.GetFileNameWithoutExtension(path);
                var dll = Path.Combine(s_runtimePath, name + ".dll");
                if (!File.Exists(dll))
                    continue;

                using var stream = File.OpenRead(dll);
                using var pe = new PEReader(stream);
                // Files without metadata cannot hold forwarders and are skipped.
                if (!pe.HasMetadata)
                    continue;
                var md = pe.GetMetadataReader();
                foreach (var handle in md.ExportedTypes)
                {
                    var type = md.GetExportedType(handle);
                    // Only forwarders pointing at another assembly are kept; nested forwarded
                    // types are skipped, and GetForwarders compensates by walking up to the
                    // enclosing type's name.
                    if (!type.IsForwarder || type.Implementation.Kind != HandleKind.AssemblyReference)
                        continue;
                    var ns = md.GetString(type.Namespace);
                    // Types in the global namespace have an empty namespace, so no leading dot is
                    // added.
                    var full = ns.Length > 0 ? ns + "." + md.GetString(type.Name) : md.GetString(type.Name);
                    if (!builder.TryGetValue(full, out var list))
                        builder[full] = list = new List<string>();
                    list.Add(name);
                }
            }
            return builder.ToDictionary(p => p.Key, p => p.Value.ToArray(), StringComparer.Ordinal);
        }

        /// <summary>
        /// Member IDs take the form "M:System.String.Join(...)"; IDs that are too short or lack the
        /// colon yield nothing, and the prefix and argument list are removed.
        /// </summary>
        private static IEnumerable<string> GetForwarders(string documentationMemberID)
        {
            if (documentationMemberID.Length < 3 || documentationMemberID[1] != ':')
                yield break;

            var name = documentationMemberID.Substring(2);
            var arguments = name.IndexOf('(');
            if (arguments >= 0)
                name = name.Substring(0, arguments);

            var forwarders = s_forwarders.Value;
            // Drops one dotted segment per step: "System.Collections.Generic.List`1.Add" first
            // tries the whole name, then "System.Collections.Generic.List`1". The loop ends when
            // LastIndexOf finds no dot and returns -1.
            for (var end = name.Length; end > 0; end = name.LastIndexOf('.', end - 1))
            {
                if (!forwarders.TryGetValue(name.Substring(0, end), out var candidates))
                    continue;
                foreach (var candidate in candidates)
                    yield return candidate;
                // Stops at the longest matching prefix, so a shorter namespace prefix is never
                // tried.
                yield break; // nearest type name; nested types inherit their parent's forwarder
            }
        }

        /// <summary>
        /// GetOrAdd caches null for a missing XML file, so each absent file is checked on disk
        /// once, and the null-conditional then makes the lookup return null.
        /// </summary>
        private static string Lookup(string docsPath, string assemblyName, string documentationMemberID, CultureInfo preferredCulture, CancellationToken cancellationToken) =>
            s_docFiles.GetOrAdd(Path.Combine(docsPath, assemblyName + ".xml"), p => File.Exists(p) ? new DocFile(p) : null)?.Lookup(documentationMemberID, preferredCulture, cancellationToken);

        private sealed class Provider : DocumentationProvider
        {
            private readonly string m_assemblyName;

            public Provider(string assemblyName) => m_assemblyName = assemblyName;

            protected override string GetDocumentationForSymbol(string documentationMemberID, CultureInfo preferredCulture, CancellationToken cancellationToken = default)
            {
                // Reading DocsPath runs the one-time search on first use.
                var docs = DocsPath;
                // An empty string, rather than null, is returned whenever no documentation is
                // found.
                if (docs is null)
                    return string.Empty;
                var documentation = Lookup(docs, m_assemblyName, documentationMemberID, preferredCulture, cancellationToken);
                if (!string.IsNullOrEmpty(documentation))
                    return documentation;
                // Tried only after the member's own assembly yields nothing.
                foreach (var candidate in GetForwarders(documentationMemberID))
                {
                    documentation = Lookup(docs, candidate, documentationMemberID, preferredCulture, cancellationToken);
                    if (!string.IsNullOrEmpty(documentation))
                        return documentation;
                }

                return string.Empty;
            }

            /// <summary>
            /// DocumentationProvider requires Equals and GetHashCode; both compare the assembly
            /// name case-insensitively, so providers for the same assembly are interchangeable.
            /// </summary>
            public override bool Equals(object obj) => obj is Provider key && string.Equals(m_assemblyName, key.m_assemblyName, StringComparison.OrdinalIgnoreCase);

            public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(m_assemblyName);
        }

        /// <summary>
        /// A runtime XML doc file, read from disk when first needed.
        /// </summary>
        private sealed class DocFile : XmlDocumentationProvider
        {
            private readonly string m_path;

            public DocFile(string path) => m_path = path;
            /// <summary>
            /// Exposes the protected base lookup so the outer class can call it on a cached
            /// instance.
            /// </summary>
            public string Lookup(string documentationMemberID, CultureInfo preferredCulture, CancellationToken cancellationToken) => this.GetDocumentationForSymbol(documentationMemberID, preferredCulture, cancellationToken);

            /// <summary>
            /// Opened only when the base class asks for the source, so constructing a DocFile reads
            /// nothing from disk.
            /// </summary>
            protected override Stream GetSourceStream(CancellationToken cancellationToken) => File.OpenRead(m_path);

            /// <summary>
            /// Identity is the file path compared case-insensitively, matching the comparer used by
            /// s_docFiles.
            /// </summary>
            public override bool Equals(object obj) => obj is DocFile key && string.Equals(m_path, key.m_path, StringComparison.OrdinalIgnoreCase);

            public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(m_path);
        }

    }
}
