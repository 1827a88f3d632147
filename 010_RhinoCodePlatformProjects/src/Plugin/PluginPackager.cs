/*
 * Stages build outputs into the build folder and bundles them into a Yak package. Each StageFile
 * call writes or records a file and adds its full path to one shared set. PackageYak later writes
 * manifest.yml from the project identity, zips the manifest plus every staged path, and saves the
 * archive under a name built from package name, version, host version and OS. Staging must
 * therefore come before PackageYak, which does nothing when nothing was staged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.Projects.UI;

namespace RhinoCodePlatform.Projects.Plugin
{
    internal sealed class PluginPackager
    {
        /// <summary>
        /// Paths already staged. The byte-writing overload rejects a repeat, while the resource
        /// overload simply adds again, which leaves the set unchanged.
        /// </summary>
        private readonly HashSet<string> _files = new HashSet<string>();
        
        /// <summary>
        /// Gets the build directory site path.
        /// </summary>
        /// <param name="basepath">Path to root folder.</param>
        /// <param name="site">Site to resolve.</param>
        /// <returns>Path to folder represented by the <see cref="PackageSite"/> argument.</returns>
        public static string GetSitePath(string basepath, PackageSite site)
        {
            // Non-root sites use the enum name as the folder name: basepath "out" with libs gives
            // "out/libs/", trailing slash included.
            return site switch {
                PackageSite.root => basepath,
                _ => Path.Combine(basepath, $"{site}/")
            };
        }

        /// <summary>
        /// Writes the bytes into the site folder, creating that folder when needed. Staging the
        /// same target path twice in one packager is a build error, and any write failure is
        /// reported as a build error with the cause only logged.
        /// </summary>
        public string StageFile(BuildInfo buildInfo, BuildFile entry, PackageSite site = PackageSite.root)
        {
            string node;
            if (site == PackageSite.root)
            {
                node = Path.Combine(buildInfo.Path, entry.Name);
            }
            else
            {
                var sitePath = GetSitePath(buildInfo.Path, site);
                sitePath.EnsureDirectory();
                node = Path.Combine(sitePath, entry.Name);
            }

            if (_files.Contains(node))
            {
                RhinoCode.Logger.Error("File already staged for packaging " + node);
                throw new ProjectBuildException(Localization.LocalizeString("File already staged for packaging", 9));
            }

            try
            {
                File.WriteAllBytes(node, entry.Bytes);
                // Recorded only after a successful write, so a file that failed to write is never
                // packaged.
                _files.Add(node);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error($"Error staging entry {entry} | {ex}");
                throw new ProjectBuildException(Localization.LocalizeString("Failed writing build file", 10));
            }

            return node;
        }

        public string StageFile(BuildInfo buildInfo, ProjectResource resource)
        {
            RhinoCode.Logger.Trace($"Staging {resource.Uri}");
            // Resources already inside the build folder are packaged where they are; all others
            // are copied into the shared folder.
            if (buildInfo.IsBaseOf(resource.Uri))
            {
                var stagedPath = resource.Uri.ToPath();
                _files.Add(stagedPath);
                return stagedPath;
            }

            return StageFile(buildInfo, new BuildFile(resource.Uri), PackageSite.shared);
        }

        public void PackageYak(BuildInfo buildInfo)
        {
            // With nothing staged, neither a manifest nor a package is written.
            if (!_files.Any())
            {
                RhinoCode.Logger.Debug("No files to be included in yak package");
                return;
            }

            var path = Path.GetFullPath(buildInfo.Path);
            // Directory URI of the build folder, the base AddEntry uses to turn staged paths into
            // archive-relative entry names.
            var buildUri = path.ToDirectoryPath().ToUri();

            // The project id goes in as a "guid:<id>" keyword.
            var manifest = new Yak.Manifest
            {
                Name = buildInfo.Project.Identity.Name,
                Version = buildInfo.Project.Identity.Version.BuildVersion.ToString(),
                // ReSharper disable once PossibleNullReferenceException
                Authors = new List<string>
                {
                    buildInfo.Project.Identity.Publisher.Name
                },
                Description = buildInfo.Project.Identity.Description,
                License = buildInfo.Project.Identity.License,
                Url = buildInfo.Project.Identity.Url?.ToString(),
                Keywords = new List<string>
                {
                    $"guid:{buildInfo.Project.Id}"
                },
            };
            RhinoCode.Logger.Trace("Yak Manifest name: " + manifest.Name);
            RhinoCode.Logger.Trace("Yak Manifest version: " + manifest.Version);

            var manifestPath = Path.Combine(path, "manifest.yml");
            manifest.WriteYaml(manifestPath);
            RhinoCode.Logger.Debug("Generated yak manifest @ " + manifestPath);

            using (var buffer = new MemoryStream())
            {
                // The archive is disposed before buffer.ToArray below because ZipArchive writes
                // its central directory on dispose; reading the buffer earlier would give an
                // incomplete zip.
                using (var yak = new ZipArchive(buffer, ZipArchiveMode.Create))
                {
                    AddEntry(yak, buildUri, manifestPath.ToUri());
                    RhinoCode.Logger.Trace("Added yak manifest to yak archive");

                    foreach (var entry in _files)
                    {
                        AddEntry(yak, buildUri, entry.ToUri());
                        RhinoCode.Logger.Trace("Added entry " + entry + " to yak archive");
                    }
                }

                // For example, package "MyTools" at version 1.2.0 on an 8.11 Windows host gives
                // "mytools-1.2.0-rh8_11-win.yak". A host version with no minor gives "rh8", and an
                // OS outside the three cases adds no suffix.
                var yakName = new StringBuilder();
                yakName.Append(manifest.Name.ToLower());
                yakName.Append('-');
                yakName.Append(manifest.Version);
                yakName.Append('-');
                if (buildInfo.Target.Host.Version.HasMinor)
                {
                    yakName.Append($"rh{buildInfo.Target.Host.Version.Major}_{buildInfo.Target.Host.Version.Minor}");
                }
                else
                {
                    yakName.Append($"rh{buildInfo.Target.Host.Version.Major}");
                }

                switch (buildInfo.Target.Host.OS)
                {
                    case Rhino.Runtime.Code.TargetOS.Any:
                        yakName.Append("-any");
                        break;
                    case Rhino.Runtime.Code.TargetOS.Mac:
                        yakName.Append("-mac");
                        break;
                    case Rhino.Runtime.Code.TargetOS.Windows:
                        yakName.Append("-win");
                        break;
                }

                yakName.Append(".yak");
                RhinoCode.Logger.Trace($"Yak package name: {yakName}");

                var yakPath = Path.Combine(path, yakName.ToString());
                RhinoCode.Logger.Debug("Generated yak package @ " + yakPath);

                File.WriteAllBytes(yakPath, buffer.ToArray());
            }
        }

        private static void AddEntry(ZipArchive archive, Uri buildUri, Uri entryUri)
        {
            // Files under the build folder get relative entry names such as "libs/a.dll"; any
            // other file keeps its full local path as the entry name.
            var path = entryUri.ToPath();
            if (buildUri.IsBaseOf(entryUri))
            {
                path = buildUri.GetRelativeUri(entryUri).ToString();
            }

            using (var entryStream = archive.CreateEntry(path).Open())
            {
                // The whole file is read into memory and then copied into the entry.
                var node = File.ReadAllBytes(entryUri.ToPath());
                entryStream.Write(node, 0, node.Length);
            }
        }
    }
}
