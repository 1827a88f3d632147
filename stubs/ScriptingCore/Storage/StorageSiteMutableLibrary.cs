// Stands in for the scripting runtime's changeable storage-site library: codes are added, moved and removed by uri.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Storage
{
  public interface IStorageSiteMutableLibrary : ILibrary
  {
    bool IsReadOnly { get; }

    /// <summary>The library's paths, its root first.</summary>
    IEnumerable<ILibraryPath> GetPaths();

    void Add(ICode code);

    bool Move(Uri source, Uri target);

    bool Remove(Uri uri);
  }
}
