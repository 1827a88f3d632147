/*
 * Registers http and https as a read-only storage site. Load keeps one HttpStorage per Uri in a
 * static dictionary shared by all instances. A construction failure is wrapped in
 * StorageSiteException and is not cached. Store returns null, the site offers no dialog context,
 * and library queries always throw.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Storage
{
  internal sealed class HttpStorageSite : StorageSite<HttpStorage>
  {
    public HttpStorageSite()
      : base(new string[] { "http", "https" })
    { }

    public override StorageSiteIdentity Id { get; } =
      new StorageSiteIdentity("Web", "teltera.eto.http");

    public override bool IsReadOnly { get; } = true;

    public override bool IsBaseOf(Uri uri, out Uri baseUri)
    {
      baseUri = null;

      // System.Uri normalizes the scheme to lowercase, so it matches the lowercase entries here.
      if (uri.IsAbsoluteUri && Schemes.Contains(uri.Scheme))
      {
        baseUri = uri.GetBaseUri();
        return true;
      }

      return false;
    }

    public override bool Exists(Uri uri)
    {
      // The network check runs only after the scheme matches, so other schemes never trigger a
      // request.
      return
        Schemes.Contains(uri.Scheme) &&
        HttpStorage.Fetch(uri);
    }

    public override ILibrary Query(Uri uri, LanguageSpec languageSpec)
    {
      throw new StorageException(
        $"{nameof(HttpStorageSite)} does not implement querying libraries for {uri}"
        );
    }

    public override IFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec)
    {
      throw new StorageException(
        $"{nameof(HttpStorageSite)} does not implement querying libraries for {uri}"
        );
    }

    static readonly Dictionary<Uri, HttpStorage> s_cache = new Dictionary<Uri, HttpStorage>();
    public override HttpStorage Load(Uri uri)
    {
      // A cache hit returns the same instance for an equal Uri. Entries are never removed.
      if (s_cache.TryGetValue(
        uri, out HttpStorage storage)) return storage;

      try
      {
        // The dictionary is assigned only after construction succeeds, so a Uri that fails is
        // attempted again on the next Load.
        s_cache[uri] = new HttpStorage(uri);
        return s_cache[uri];
      }
      catch (Exception e)
      {
        throw new StorageSiteException(
          $"Error loading from {uri}", uri, e);
      }
    }

    public override HttpStorage Store(Uri uri)
    {
      return null;
    }

    public override bool CanOpen<TParent>()
    {
      return false;
    }

    public override IStorageSiteContext Open<TParent>(
      TParent _1,
      StorageSiteTheme _2)
    {
      return null;
    }
  }
}
