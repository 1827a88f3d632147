/*
 * Gathers the host, target and project for one build, resolving the project's build URI into a
 * full local path and its identity version into a Version.
 */
using System;
using System.IO;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Projects.UI;

namespace RhinoCodePlatform.Projects.Plugin;

internal sealed class BuildInfo
{
  #region fields

  private readonly Uri _path;

  public ProjectBuildTarget Target;
  public Rhino3DProject Project;
  public string Path;
  public Version Version;

  #endregion

  #region properties

  public Host Host { get; }

  #endregion

  #region (con|de)structor

  public BuildInfo(Host host, ProjectBuildTarget target, Rhino3DProject project)
  {
    Host = host;
    Target = target;
    Project = project;

    _path = project.Settings.BuildPath;
    // A relative build URI is rejected with a logged error and a localized ProjectBuildException,
    // so Path and both IsBaseOf checks always start from an absolute URI.
    if (!_path.IsAbsoluteUri)
    {
      RhinoCode.Logger.Error($"Project build path is relative {_path}");
      throw new ProjectBuildException(Localization.LocalizeString("Build path can not be relative", 4));
    }

    Path = System.IO.Path.GetFullPath(_path.ToPath());
    Version = project.Identity.Version.ToVersion();
  }

  #endregion

  #region methods

  /// <summary>
  /// Containment is tested against the stored build URI, not the normalized Path string.
  /// </summary>
  public bool IsBaseOf(Uri uri)
  {
    return _path.IsBaseOf(uri);
  }

  public bool IsBaseOf(string path)
  {
    return _path.IsBaseOf(path.ToUri());
  }

  #endregion
}
