// Stands in for the scripting runtime's project resources and project change notices: the files a project carries (assemblies it loads), and its libraries, resources and storage being changed or set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  public sealed partial class ProjectResource
  {
    public Uri Uri { get; }

    public ProjectResource(Uri uri) { Uri = uri; }

    /// <summary>Loads the resource when it is an assembly file on this machine.</summary>
    public bool TryLoadAssembly(out Assembly assembly)
    {
      assembly = null;
      if (Uri is null || !Uri.IsFile || !System.IO.File.Exists(Uri.LocalPath)
          || !string.Equals(System.IO.Path.GetExtension(Uri.LocalPath), ".dll", StringComparison.OrdinalIgnoreCase))
        return false;
      try
      {
        assembly = Assembly.LoadFrom(Uri.LocalPath);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }

  public sealed partial class ProjectResources : IEnumerable<ProjectResource>
  {
    readonly List<ProjectResource> m_resources = new List<ProjectResource>();

    public IProject Project { get; }

    public event Action<ProjectResources, ProjectResourcesChangedEventArgs> Changed;

    public ProjectResources(IProject project) { Project = project; }

    public ProjectResources(IProject project, IEnumerable<ProjectResource> resources) : this(project)
    {
      m_resources.AddRange(resources);
    }

    public void Add(ProjectResource resource)
    {
      m_resources.Add(resource);
      Changed?.Invoke(this, new ProjectResourcesChangedEventArgs(resource));
    }

    public bool Remove(ProjectResource resource)
    {
      var removed = m_resources.Remove(resource);
      if (removed)
        Changed?.Invoke(this, new ProjectResourcesChangedEventArgs(resource));
      return removed;
    }

    public IEnumerator<ProjectResource> GetEnumerator() => m_resources.ToList().GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public sealed class ProjectResourcesChangedEventArgs : EventArgs
  {
    public ProjectResource Resource { get; }

    public ProjectResourcesChangedEventArgs(ProjectResource resource) { Resource = resource; }
  }

  public sealed class ProjectLibrariesChangedEventArgs : EventArgs { }

  public sealed class ProjectLibrariesSetEventArgs : EventArgs
  {
    public ProjectLibraries Previous { get; }

    public ProjectLibrariesSetEventArgs(ProjectLibraries previous) { Previous = previous; }
  }

  public sealed class ProjectResourcesSetEventArgs : EventArgs
  {
    public ProjectResources Previous { get; }

    public ProjectResourcesSetEventArgs(ProjectResources previous) { Previous = previous; }
  }

  public sealed class ProjectStorageSetEventArgs : EventArgs
  {
    public IStorage Previous { get; }

    public ProjectStorageSetEventArgs(IStorage previous) { Previous = previous; }
  }

  public partial class ProjectIdentity
  {
    public PublisherIdentity Publisher { get; set; } = new PublisherIdentity();
  }
}
