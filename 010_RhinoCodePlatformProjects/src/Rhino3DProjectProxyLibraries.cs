/*
 * Holds a set of language libraries and serializes each one as a proxy. Write turns every library
 * into a proxy with CoerceProxy, and ProxySerializer tags each proxy as "source" or "uri". Read
 * replaces the set with the proxies it reads back. GetLanguageLibraries unwraps proxies with
 * CoerceLibrary. ToRelative and ToAbsolute rebase stored libraries against a project location and
 * return a new collection. The rebasing changes existing StoredLibraryProxy objects in place, so
 * the source collection and the result share them.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Projects;

// ReSharper disable once CheckNamespace

/// <summary>
/// Represents a Rhino3D specific type of <see cref="ProjectLibraries"/>.
/// </summary>
public partial class Rhino3DProjectProxyLibraries : ProjectLibraries
{
  #region Proxy of ILanguageLibrary instances

  protected class ProxySerializer : LanguageLibrarySerializer
  {
    public override bool TryWrite(IWriter writer, ILanguageLibrary data)
    {
      if (data is SourceLibraryProxy source)
      {
        writer.WriteString("type", "source");
        writer.Write("library", source);
        return true;
      }

      if (data is StoredLibraryProxy uri)
      {
        writer.WriteString("type", "uri");
        writer.Write("library", uri);
        return true;
      }

      return false;
    }

    /// <summary>
    /// The type tag is read for each branch; a missing or unknown tag returns false with data set
    /// to null.
    /// </summary>
    public override bool TryRead(IReader reader, out ILanguageLibrary data)
    {
      data = null;

      if
      (
        reader.TryReadString("type", out var type)
        && type == "source"
      )
      {
        data = reader.Read<SourceLibraryProxy>("library");
        return true;
      }

      if
      (
        reader.TryReadString("type", out type)
        && type == "uri"
      )
      {
        data = reader.Read<StoredLibraryProxy>("library");
        return true;
      }

      return false;
    }
  }

  protected class StoredLibraryProxy : LanguageStoredLibraryProxy, IProxy
  {
    [DataConstructor]
    public StoredLibraryProxy() { }
    public StoredLibraryProxy(Uri baseUri, LanguageStoredLibrary library)
      : base(baseUri, library.LanguageSpec, library) { }

    public StoredLibraryProxy(LanguageStoredLibrary library)
      : base(library) { }

    /// <summary>
    /// Writes the base class's protected field directly, so existing proxies can be rebased without
    /// a new instance.
    /// </summary>
    public void SetBase(Uri baseUri) => base.m_base = baseUri;
  }

  protected class SourceLibraryProxy : LanguageSourceLibraryProxy, IProxy
  {
    [DataConstructor]
    public SourceLibraryProxy() : base() { }

    public SourceLibraryProxy(string name, LanguageSourceLibrary library)
      : base(name, library.LanguageSpec, library) { }

    public SourceLibraryProxy(LanguageSourceLibrary library)
      : base(library) { }
  }

  #endregion

  #region Constructor

  [DataConstructor]
  public Rhino3DProjectProxyLibraries() { }

  protected Rhino3DProjectProxyLibraries(IEnumerable<ILanguageLibrary> libraries)
    : base(libraries)
  { }

  #endregion

  #region API

  public IEnumerable<ILanguageLibrary> GetLanguageLibraries()
  {
    return m_libraries.Select(CoerceLibrary);
  }

  public Rhino3DProjectProxyLibraries ToRelative(Uri projectLocation)
  {
    var list = new List<IProxy>();

    foreach (var library in m_libraries)
    {
      // Bases under the project location become relative; all other bases keep their value.
      var libraryUri = projectLocation.IsBaseOf(library.Base) ?
        projectLocation.GetRelativeUri(library.Base) :
        library.Base;

      // Source libraries are left without a base; only stored libraries receive libraryUri.
      list.Add(CoerceProxyWithBase(libraryUri, library));
    }

    return new Rhino3DProjectProxyLibraries(list);
  }

  public Rhino3DProjectProxyLibraries ToAbsolute(Uri projectLocation)
  {
    var list = new List<IProxy>();

    foreach (var library in m_libraries)
    {
      var libraryUri = library.Base.IsAbsoluteUri ?
        library.Base : new Uri(projectLocation, library.Base);

      list.Add(CoerceProxyWithBase(libraryUri, library));
    }

    return new Rhino3DProjectProxyLibraries(list);
  }

  protected static IProxy CoerceProxy(ILanguageLibrary library)
  {
    switch (library)
    {
      // Objects that are already proxies pass through unchanged.
      case IProxy proxy:
        return proxy;
      case LanguageSourceLibrary sourceLibrary:
        return new SourceLibraryProxy(sourceLibrary);
      case LanguageStoredLibrary storedLibrary:
        return new StoredLibraryProxy(storedLibrary);
    }

    // Any other library kind gives null.
    return default;
  }

  protected static IProxy CoerceProxyWithBase(Uri baseUri, ILanguageLibrary library)
  {
    switch (library)
    {
      // This case must come before IProxy, since a StoredLibraryProxy is also an IProxy and would
      // otherwise skip rebasing.
      case StoredLibraryProxy storedProxy:
        storedProxy.SetBase(baseUri);
        return storedProxy;
      case IProxy proxy:
        return proxy;
      case LanguageSourceLibrary sourceLibrary:
        return new SourceLibraryProxy(sourceLibrary);
      case LanguageStoredLibrary storedLibrary:
        return new StoredLibraryProxy(baseUri, storedLibrary);
    }

    return default;
  }

  protected static ILanguageLibrary CoerceLibrary(ILanguageLibrary library)
  {
    if (library is IProxy proxy) return proxy.GetLibrary();
    return library;
  }

  #endregion

  #region Serialization

  public override void Read(IReader reader)
  {
    // Without an array the current set is kept; a HashSet drops duplicate proxies.
    if (reader.TryReadArray<IProxy>(out var libraries))
    {
      m_libraries = new HashSet<ILanguageLibrary>(libraries);
    }
  }

  public override void Write(IWriter writer)
  {
    // An empty set writes nothing, and Read then finds no array.
    if (m_libraries.Any())
    {
      writer.WriteArray(m_libraries.Select(CoerceProxy));
    }
  }

  #endregion
}
