/*
 * Writes build outputs into the build folder, records every staged path in one set, and then packs
 * those files with a generated manifest into a .yak zip archive. StageFile calls must come before
 * PackageYak, since PackageYak only archives what was staged and does nothing if the set is empty.
 */
using System.IO.Compression;
using System.Text;

using Yak;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  sealed class PluginPackager
  {
    /// <summary>
    /// The root site is the build folder itself; any other site is a subfolder named after the enum
    /// value, e.g. shared becomes "&lt;basepath&gt;/shared/".
    /// </summary>
    public static string GetSitePath(string basepath, PackageSite site)
    {
      return site == PackageSite.root
        ? basepath
        : Path.Combine(basepath, $"{site}/");
    }

    public string StageFile(BuildInfo buildInfo, BuildFile entry, PackageSite site = PackageSite.root)
    {
      string path;
      if (site == PackageSite.root)
      {
        path = Path.Combine(buildInfo.Path, entry.Name);
      }
      else
      {
        string targetPath = GetSitePath(buildInfo.Path, site);
        targetPath.EnsureDirectory();
        path = Path.Combine(targetPath, entry.Name);
      }

      // Staging the same path twice is an error, not an overwrite. The set compares paths as exact
      // strings.
      if (_files.Contains(path))
      {
        RhinoCode.Logger.Error("File already staged for packaging " + path);
        throw new ProjectBuildException(Rhino.UI.Localization.LocalizeString("File already staged for packaging", 52));
      }

      // The path is recorded only after the write succeeds. Any write failure is logged and
      // rethrown as a ProjectBuildException.
      try
      {
        File.WriteAllBytes(path, entry.Bytes);
        _files.Add(path);
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error staging entry {entry} | {e}");
        throw new ProjectBuildException(Rhino.UI.Localization.LocalizeString("Failed writing build file", 53));
      }
      return path;
    }

    public string StageFile(BuildInfo buildInfo, ProjectResource resource)
    {
      // A resource already inside the build folder is recorded in place without copying. Anything
      // else is copied into the shared subfolder.
      if (buildInfo.IsBaseOf(resource.Uri))
      {
        string result = resource.Uri.ToPath(); // already on disk (shared)
        _files.Add(result);
        return result;
      }
      return StageFile(buildInfo, new BuildFile(resource.Uri), PackageSite.shared);
    }

    public void PackageYak(BuildInfo buildInfo)
    {
      if (!_files.Any()) return;

      // Files under this base folder are stored in the archive with relative paths.
      string path = Path.GetFullPath(buildInfo.Path);
      var baseUri = path.ToDirectoryPath().ToUri();

      // create the yak manifest

      var projectManifest = new Manifest
      {
        Name = buildInfo.Identity.Name,
        Version = buildInfo.Version.ToString(),
        Authors = new() { buildInfo.Identity.Publisher.Name },
        Description = buildInfo.Identity.Description,
        License = buildInfo.Identity.License,
        Url = buildInfo.Identity.Url.ToString(),
        Keywords = new() { $"guid:{buildInfo.Id}" },
      };

      string manifestPath = Path.Combine(path, "manifest.yml");
      projectManifest.WriteYaml(manifestPath);

      // create yak archive

      using (var memoryStream = new MemoryStream())
      {
        using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create))
        {
          // The manifest goes in first, followed by every staged file.
          addEntry(archive, baseUri, manifestPath.ToUri());
          foreach (var fileEntry in _files)
          {
            addEntry(archive, baseUri, fileEntry.ToUri());
          }
        }
        // For name "Tools", version 1.2.3, target Rhino 8 without a minor version and OS win, the
        // name is "tools-1.2.3-rh8-win.yak". With a minor version of 4 it would be "rh8_4". An OS
        // value other than the three listed adds no suffix.
        var yakName = new StringBuilder();
        yakName.Append(projectManifest.Name.ToLower());
        yakName.Append('-');
        yakName.Append(projectManifest.Version);
        yakName.Append('-');

        if (buildInfo.Target.AppVersion.HasMinor)
        {
          yakName.Append($"rh{buildInfo.Target.AppVersion.Major}_{buildInfo.Target.AppVersion.Minor}");
        }
        else
        {
          yakName.Append($"rh{buildInfo.Target.AppVersion.Major}");
        }
        switch (buildInfo.Target.AppOS)
        {
          case TargetOS.any: yakName.Append("-any"); break;
          case TargetOS.mac: yakName.Append("-mac"); break;
          case TargetOS.win: yakName.Append("-win"); break;
        }
        yakName.Append(".yak");

        // The archive is disposed before this point so its directory is written into the stream.
        // ToArray still works on a closed MemoryStream.
        File.WriteAllBytes(Path.Combine(path, yakName.ToString()), memoryStream.ToArray());
      }
    }

    private static void addEntry(ZipArchive a, Uri buildUri, Uri entryUri)
    {
      string path = entryUri.ToPath();
      if (buildUri.IsBaseOf(entryUri))
      {
        // Entries outside the build folder keep their full file path as the entry name.
        path = buildUri.GetRelativeUri(entryUri).ToString();
      }

      using (var zipStream = a.CreateEntry(path).Open())
      {
        // The whole file is read into memory before being written to the entry.
        byte[] fileToZip = File.ReadAllBytes(entryUri.ToPath());
        zipStream.Write(fileToZip, 0, fileToZip.Length);
      }
    }

    private readonly HashSet<string> _files = new();
  }
}
