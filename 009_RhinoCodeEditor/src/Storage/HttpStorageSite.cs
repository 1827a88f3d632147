/*
 * Exposes http and https URIs as a read-only storage site backed by HttpStorage. Load keeps
 * storages in a static cache keyed by URI and shared by every instance, so later loads of the same
 * URI return the same object. A failed download is wrapped in a StorageSiteException and is not
 * cached. Exists sends a HEAD request and turns network errors and timeouts into false. Storing,
 * moving, deleting and dialog contexts are not offered.
 */
using System.Net.Http;

namespace RhinoCodeEditor.Storage;

/// <summary>
/// http: URI scheme
/// https: URI scheme
/// </summary>
sealed class HttpStorageSite: StorageSite<HttpStorage>
{
  private static readonly Dictionary<Uri, HttpStorage> s_cache = [];

  public HttpStorageSite() : base([..HttpStorage.HttpSchemes]) { }

  public sealed class HttpEntryLibrary : Library<StorageEntry>
  {
    public HttpEntryLibrary(Uri baseUri, LanguageSpec langSpec) : base(baseUri, langSpec)
    {
    }
  }

  public override StorageSiteIdentity Id { get; } = new("Web", "teltera.eto.http");

  public override bool IsReadOnly { get; } = true;

  public override ILibrary Query(Uri uri, LanguageSpec languageSpec)
  {
    return new HttpEntryLibrary(uri, languageSpec);
  }

  public override bool Exists(Uri uri)
  {
    try
    {
      // Handles runs first, so Fetch only sends a request when Handles passes.
      return Handles(uri) && HttpStorage.Fetch(uri);
    }
    catch (HttpRequestException)
    {
      return false;
    }
    catch (OperationCanceledException)
    {
      // HttpClient timeouts surface as TaskCanceledException, an OperationCanceledException, so a
      // slow server counts as missing.
      return false;
    }
  }
  
  public override HttpStorage Load(Uri uri)
  {
    if (s_cache.TryGetValue(uri, out var storage))
    {
      return storage;
    }
    
    try
    {
      // The entry is added only if the constructor's download succeeds; an exception skips the
      // assignment and leaves the cache unchanged.
      s_cache[uri] = new HttpStorage(uri);

      return s_cache[uri];
    }
    catch (Exception ex)
    {
      throw new StorageSiteException($"Error loading from {uri}", uri, ex);
    }
  }

  public override HttpStorage Store(Uri b)
  {
    // Returns null rather than throwing, unlike Move and Delete.
    return null;
  }

  public override bool Move(Uri uri, Uri newUri)
  {
    throw new NotSupportedException();
  }

  public override bool Delete(Uri uri)
  {
    throw new NotSupportedException();
  }

  public override Type[] GetContextTypes()
  {
    // An empty list; CreateContext returns null for any control.
    return [];
  }

  public override IStorageSiteContext<TControl> CreateContext<TControl>(TControl _1, StorageSiteContextTheme _2)
  {
    return null;
  }
}
