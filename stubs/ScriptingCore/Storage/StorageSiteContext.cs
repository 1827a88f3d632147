// Stands in for the scripting runtime's storage-site dialogs as a site opens them, whatever control they show over, and the library a site lists a folder with.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Storage
{
  public interface IStorageSiteContext : IDisposable
  {
    IStorage Load(string prompt);
    IStorage Load(IStorageFilter filter, string prompt);
    IStorage Load(IEnumerable<IStorageFilter> filters, string prompt);
    IEnumerable<IStorage> LoadMany(string prompt);
    IEnumerable<IStorage> LoadMany(IStorageFilter filter, string prompt);
    IEnumerable<IStorage> LoadMany(IEnumerable<IStorageFilter> filters, string prompt);
    IStorage Store(string prompt, string title);
    IStorage Store(IStorageFilter filter, string prompt, string title);
    IStorage Store(IEnumerable<IStorageFilter> filters, string prompt, string title);
    Uri GetPath(string prompt);
  }

  /// <summary>A folder of a site, listed when asked.</summary>
  public interface IStorageSiteFastLibrary : ILibrary
  {
  }

  /// <summary>A filter of storages by file extension (given without the dot).</summary>
  public interface IStorageExtensionFilter : IStorageFilter
  {
    string[] Extensions { get; }
  }
}
