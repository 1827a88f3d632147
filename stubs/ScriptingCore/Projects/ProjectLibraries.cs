// Stands in for the scripting runtime's project libraries: the set of language libraries a project holds.
using System.Collections;
using System.Collections.Generic;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Projects
{
  public abstract class ProjectLibraries : IEnumerable<ILanguageLibrary>, ISerializable
  {
    protected HashSet<ILanguageLibrary> m_libraries = new HashSet<ILanguageLibrary>();

    protected ProjectLibraries() { }

    protected ProjectLibraries(IEnumerable<ILanguageLibrary> libraries)
    {
      m_libraries = new HashSet<ILanguageLibrary>(libraries);
    }

    public event System.Action<ProjectLibraries, ProjectLibrariesChangedEventArgs> Changed;

    /// <summary>While on, the libraries raise Changed.</summary>
    public bool Events { get; set; }
    public LibraryEventFilter EventsFilter { get; set; }

    public void Add(ILanguageLibrary library)
    {
      m_libraries.Add(library);
      OnChanged();
    }

    protected void OnChanged()
    {
      if (Events)
        Changed?.Invoke(this, new ProjectLibrariesChangedEventArgs());
    }

    public IEnumerator<ILanguageLibrary> GetEnumerator() => m_libraries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public abstract void Read(IReader reader);

    public abstract void Write(IWriter writer);
  }
}
