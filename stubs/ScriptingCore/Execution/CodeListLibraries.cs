// Stands in for the scripting runtime's in-memory libraries: codes (sources, storage entries) a host lists under a base uri, all on its root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>The codes added to it, kept in order on the root path.</summary>
  public abstract class CodeListLibrary<TCode> : ILibrary, IEnumerable<TCode> where TCode : ICode
  {
    readonly List<TCode> m_codes = new List<TCode>();

    public Uri Base { get; set; }
    public LanguageSpec LanguageSpec { get; set; }
    public bool IsReadOnly { get; }
    public bool Events { get; set; }
    public LibraryEventFilter EventsFilter { get; set; }

    public event Action<ILibrary> Changed;

    protected CodeListLibrary(Uri baseUri, LanguageSpec languageSpec, bool isReadOnly)
    {
      Base = baseUri;
      LanguageSpec = languageSpec ?? LanguageSpec.Any;
      IsReadOnly = isReadOnly;
    }

    public void Add(TCode code)
    {
      m_codes.Add(code);
      if (Events)
        Changed?.Invoke(this);
    }

    public virtual IEnumerable<ICode> GetCodes() => m_codes.Cast<ICode>().ToArray();

    public IEnumerable<ILibraryPath> GetPaths() => new ILibraryPath[] { new LibraryPath(Base, LanguageSpec, true) };

    public ILibraryShelf Traverse(ILibraryPath path) =>
      new LibraryShelf<ILibraryPath, ICode>(Enumerable.Empty<ILibraryPath>(), path.IsRoot ? GetCodes() : Enumerable.Empty<ICode>());

    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) => ((LibraryShelf<ILibraryPath, ICode>)Traverse(path)).Filter(filter);

    public IEnumerator<TCode> GetEnumerator() => m_codes.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>Source codes: those added to it, then those the storage sites hold under its base for its language spec.</summary>
  public class SourceLibrary : CodeListLibrary<SourceCode>
  {
    public SourceLibrary(Uri baseUri, bool isReadOnly = false) : base(baseUri, LanguageSpec.Any, isReadOnly) { }

    public SourceLibrary(Uri baseUri, LanguageSpec languageSpec) : base(baseUri, languageSpec, false) { }

    public override IEnumerable<ICode> GetCodes() =>
      base.GetCodes().Concat(RhinoCode.StorageSites.TryQuerySites(Base, LanguageSpec, out var library) ? library.GetCodes() : Enumerable.Empty<ICode>()).ToArray();
  }

  /// <summary>Entries of a storage site, of one language spec.</summary>
  public class StorageEntryLibrary : CodeListLibrary<StorageEntry>
  {
    public StorageEntryLibrary(Uri baseUri, LanguageSpec languageSpec, bool isReadOnly = false) : base(baseUri, languageSpec, isReadOnly) { }
  }
}
