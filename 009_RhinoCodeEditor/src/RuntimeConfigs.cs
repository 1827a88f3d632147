using System.Text;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor;

#pragma warning disable IDE0090 // Use 'new(...)'

/// <summary>
/// Represents the various settings and environment configuration for running code,
/// like search paths for various plug-in languages.
/// </summary>
public static class RuntimeConfigs
{
  /// <summary>
  /// Gets the search paths for the specified language.
  /// </summary>
  /// <param name="langSpec">The language to search for.</param>
  public static IEnumerable<SearchPath> GetSearchPaths(LanguageSpec langSpec)
  {
    return GetSearchPaths(langSpec, RhinoCode.Directory);
  }

  /// <summary>
  /// Gets the search paths for the specified language.
  /// </summary>
  /// <param name="langSpec">The language to search for.</param>
  /// <param name="rootPath">The root path of the search files.</param>
  public static IEnumerable<SearchPath> GetSearchPaths(LanguageSpec langSpec, string rootPath)
  {
    // Only files whose language spec matches the requested one are read, most specific spec first,
    // so their paths come out ahead of more general files.
    var compatibleMatchingFiles = GetPathFiles(rootPath)
      .Where(p => p.LanguageSpec.Matches(langSpec))
      .OrderByDescending(p => p.LanguageSpec);

    foreach (var pfile in compatibleMatchingFiles)
    {
      // A spec that parses from a file name can still point to a file removed since the listing,
      // so missing files are skipped without error.
      if (File.Exists(pfile.Location))
      {
        string[] lines;

        try
        {
          lines = File.ReadAllLines(pfile.Location);
        }
        catch (Exception err)
        {
          // Log error and return.
          RhinoCode.Logger.Error($"Error getting search paths: {pfile} | {err}");
          // A read failure stops the whole enumeration, not just this file; paths already yielded
          // from earlier files are kept.
          break;
        }

        foreach (var line in lines)
        {
          // Every line becomes a path as written, blank lines included, with the file it came from
          // attached.
          yield return new SearchPath(line, pfile);
        }
      }
    }
  }

  /// <summary>
  /// Sets the search paths for the specified language spec.
  /// </summary>
  /// <param name="langSpec">The language to search for.</param>
  /// <param name="paths">The paths to search.</param>
  public static void SetSearchPaths(
    LanguageSpec langSpec,
    IEnumerable<string> paths)
  {
    SetSearchPaths(langSpec, RhinoCode.Directory, paths);
  }

  /// <summary>
  /// Sets the search paths for the specified language spec.
  /// </summary>
  /// <param name="langSpec">The language to search for.</param>
  /// <param name="rootPath">The root path of the search files.</param>
  /// <param name="paths">The paths to search.</param>
  public static void SetSearchPaths(
    LanguageSpec langSpec,
    string rootPath,
    IEnumerable<string> paths)
  {
    var searchPathFile = GetPathFile(langSpec, rootPath);

    try
    {
      // FileMode.Create truncates an existing file, so the stored list is replaced, never appended
      // to. An empty sequence leaves an empty file.
      using (var writer = new StreamWriter(File.Open(searchPathFile.Location, FileMode.Create)))
      {
        foreach (var path in paths)
        {
          writer.WriteLine(path);
        }
      }

      RhinoCode.Logger.Info($"Stored search paths: {searchPathFile}");
    }
    catch (Exception err)
    {
      // Write failures are only logged; callers get no exception and no result.
      RhinoCode.Logger.Error($"Error setting search paths: {searchPathFile} | {err}");
    }
  }

  static IEnumerable<PathFile> GetPathFiles(string rootPath)
  {
    // Throws if the root folder does not exist; this is not caught here or by the public getters.
    var searchPathFiles = Directory.GetFiles(rootPath, "*.pth");
    foreach (var searchPathFile in searchPathFiles)
    {
      // The file name without extension must parse as a language spec; files that don't are logged
      // and ignored.
      if (LanguageSpec.TryParse(
        Path.GetFileNameWithoutExtension(searchPathFile),
        out var spec))
      {
        yield return new PathFile(searchPathFile, spec);
      }
      else
      {
        RhinoCode.Logger.Error($"Error getting language spec: {searchPathFile}");
      }
    }
  }

  /// <summary>
  /// Builds the file name from the spec, so a file written here parses back to the same spec when
  /// listed. For example, a spec with taxon parts "a", "*", "b" and version 3.9 with patch and
  /// build -1 gives "a.b-3.9.pth".
  /// </summary>
  static PathFile GetPathFile(LanguageSpec spec, string rootPath)
  {
    // Build the search paths file name.
    var names = string.Join(".", new[]
    {
      spec.Taxon.Developer,
      spec.Taxon.Implementation,
      spec.Taxon.Family
    }.Where(s => s != "*"));

    // If every taxon part is a wildcard, no file name can be built.
    if (string.IsNullOrEmpty(names))
    {
      throw new Exception("Can not create path file for any language");
    }

    // Version parts equal to -1 are dropped; if all are dropped, the dash is left out too.
    var versionOrBuild = string.Join(".", new[]
    {
      spec.Version.Major,
      spec.Version.Minor,
      spec.Version.Patch,
      spec.Version.Build
    }.Where(s => s != -1));

    var filename = new StringBuilder();
    filename.Append(names);

    if (!string.IsNullOrEmpty(versionOrBuild))
    {
      filename.Append('-');
      filename.Append(versionOrBuild);
    }

    filename.Append(".pth");

    return new PathFile(Path.Combine(rootPath, filename.ToString()), spec);
  }

  /// <summary>
  /// Represents a path file.
  /// </summary>
  /// <param name="location">The file location.</param>
  /// <param name="langSpec">The language specification.</param>
  public readonly struct PathFile(string location, LanguageSpec langSpec)
  {
    /// <summary>
    /// The absolute file path.
    /// </summary>
    public string Location { get; } = location;

    /// <summary>
    /// The language specification.
    /// </summary>
    public LanguageSpec LanguageSpec { get; } = langSpec;

    /// <inheritdoc />
    public override string ToString()
    {
      return $"{LanguageSpec} @ {Location}";
    }
  }

  /// <summary>
  /// Represents a search path.
  /// </summary>
  /// <param name="path">The path.</param>
  /// <param name="pathFile">The related path file.</param>
  public readonly struct SearchPath(string path, RuntimeConfigs.PathFile pathFile)
  {
    /// <summary>
    /// The path to search.
    /// </summary>
    public string Path { get; } = path;

    /// <summary>
    /// The file this path belongs to.
    /// </summary>
    public RuntimeConfigs.PathFile File { get; } = pathFile;

    /// <inheritdoc />
    public override string ToString() => Path;
  }
}
