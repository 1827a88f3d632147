// Stands in for the scripting runtime's projects: a project is a library of paths, each path known by its id.
using System;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code
{
  /// <summary>A place in a library, with the uri it points at and its language.</summary>
  public interface ILibraryPath
  {
    Uri Uri { get; }
    LanguageSpec LanguageSpec { get; }
    /// <summary>True for the path a library starts from.</summary>
    bool IsRoot { get; }
  }
}

namespace Rhino.Runtime.Code.Projects
{
  public interface IProject : ILibrary, Storage.IStorable
  {
    Guid Id { get; }
    ProjectIdentity Identity { get; }
    IProjectServer Server { get; }
    Storage.StorageStatus StoredStatus { get; }
    ProjectLibraries Libraries { get; }
    ProjectResources Resources { get; }
    bool HasStorage { get; }

    event Action<IProject, ProjectLibrariesSetEventArgs> LibrariesSet;
    event Action<IProject, ProjectResourcesSetEventArgs> ResourcesSet;
    event Action<IProject, ProjectStorageSetEventArgs> StorageSet;

    System.Collections.Generic.IEnumerable<LanguageSpec> QueryLanguageSpecs();
    bool ContainsCode(ICode code);
    ProjectCode Find(Guid id);
    /// <summary>Adds a code of the project's own kind made from a runtime code.</summary>
    ProjectCode Add(ICode code);
    ICode FindCode(Guid id);
    bool Remove(ICode code);
    void Store(Storage.IStorage storage);
    bool TryLoad(Storage.IStorage storage);
    bool TryUnstore();
    ProjectSettings Settings { get; }
    System.Collections.Generic.IEnumerable<ProjectBuildTarget> BuildTargets { get; }
    System.Collections.Generic.IEnumerable<ProjectPublishTarget> PublishTargets { get; }
    void Store();
    void Build(Host host, ProjectBuildTarget target, IProgress<ProgressReport> progress);
    void Publish(Host host, ProjectPublishTarget target, IProgress<ProgressReport> progress);
  }

  /// <summary>A path of a project, known by its id.</summary>
  public class ProjectPath : ILibraryPath
  {
    public Guid Id { get; }
    public Uri Uri { get; }
    public LanguageSpec LanguageSpec { get; }

    public bool ReadOnly { get; }
    public bool ReadOnlyCollection { get; }
    public bool IsReadOnlyCollection => ReadOnlyCollection;
    public bool IsReadOnly => ReadOnly;
    public bool IsRoot { get; internal set; }
    /// <summary>A path that holds other paths or codes, and one the project makes up itself (not a file of the project).</summary>
    public bool IsDirectory { get; }
    public bool IsSpecial { get; }

    public ProjectPath(Guid id, Uri uri, bool readOnly = false, bool readOnlyCollection = false)
      : this(id, uri, null, readOnly, readOnlyCollection) { }

    public ProjectPath(Guid id, Uri uri, LanguageSpec languageSpec, bool isDirectory, bool isSpecial, bool readOnly = false)
      : this(id, uri, languageSpec, readOnly)
    {
      IsDirectory = isDirectory;
      IsSpecial = isSpecial;
    }

    public ProjectPath(Guid id, Uri uri, LanguageSpec languageSpec, bool readOnly = false, bool readOnlyCollection = false)
    {
      Id = id;
      Uri = uri;
      LanguageSpec = languageSpec ?? LanguageSpec.Any;
      ReadOnly = readOnly;
      ReadOnlyCollection = readOnlyCollection;
    }

    /// <summary>Paths of the same id and uri are the same path of a project's tree.</summary>
    public override bool Equals(object obj) => obj is ProjectPath other && other.Id == Id && Equals(other.Uri, Uri);

    public override int GetHashCode() => Id.GetHashCode() ^ (Uri?.GetHashCode() ?? 0);

    /// <summary>A path with nothing to report gives no diagnosis.</summary>
    public virtual bool TryDiagnose(out Diagnostics.Diagnosis diagnosis)
    {
      diagnosis = null;
      return false;
    }
  }
}
