// Stands in for the scripting runtime's project libraries: the set of language libraries a project holds.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

    public bool Remove(ILanguageLibrary library)
    {
      var removed = m_libraries.Remove(library);
      if (removed)
        OnChanged();
      return removed;
    }

    protected void OnChanged()
    {
      if (Events)
        Changed?.Invoke(this, new ProjectLibrariesChangedEventArgs());
    }

    /// <summary>The library that holds a code of the same uri, if any.</summary>
    public bool TryFindLibrary(ICode code, out ILanguageLibrary library)
    {
      library = m_libraries.FirstOrDefault(l => l.GetCodes().Any(c => c.Uri is not null && c.Uri.Equals(code.Uri)));
      return library is not null;
    }

    public IEnumerator<ILanguageLibrary> GetEnumerator() => m_libraries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public abstract void Read(IReader reader);

    public abstract void Write(IWriter writer);
  }
}
