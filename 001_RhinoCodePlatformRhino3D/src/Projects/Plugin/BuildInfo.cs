/*
 * Captures everything a build needs from a project: target, id, identity, publisher, version and
 * an absolute local build path.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin;

internal sealed class BuildInfo
{
  private readonly Uri _path;

  public ProjectBuildTarget Target;
  public Guid Id;
  public ProjectIdentity Identity;
  public PublisherIdentity Publisher;
  public string Path;
  public Version Version;

  public BuildInfo(ProjectBuildTarget target, Rhino3DProject project)
  {
    Target = target;
    Id = project.Id;
    Identity = project.Identity;
    Publisher = project.Identity.Publisher;
    _path = project.Settings.BuildPath;
    // Rejects relative build URIs before any path conversion. The user sees a localized error, and
    // the log records the offending URI.
    if (!_path.IsAbsoluteUri)
    {
      RhinoCode.Logger.Error($"Project build path is relative {_path}");
      throw new ProjectBuildException(Rhino.UI.Localization.LocalizeString("Build path can not be relative", 48));
    }
    // Path is the resolved local form, while IsBaseOf checks against the original URI.
    Path = System.IO.Path.GetFullPath(_path.ToPath());
    Version = project.Identity.Version.ToVersion();
  }

  public bool IsBaseOf(Uri uri) => _path.IsBaseOf(uri);
  public bool IsBaseOf(string path) => _path.IsBaseOf(path.ToUri());
}
