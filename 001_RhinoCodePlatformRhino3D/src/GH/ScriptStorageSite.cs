using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH
{
  /// <summary>
  /// Script storage site.
  /// </summary>
  public class ScriptStorageSite : StorageSite<ScriptStorage>
  {
    /// <summary>
    /// Shared by every site instance and never pruned automatically; storages stay listed until
    /// RemoveStorage is called.
    /// </summary>
    static readonly List<ScriptStorage> s_scriptStorages = new List<ScriptStorage>();

    /// <summary>
    /// Creates a new temporary Grasshopper script storage.
    /// </summary>
    /// <param name="ownerUri">The matching owner's URI.</param>
    /// <param name="code">The code to store.</param>
    /// <returns>Returns a new script storage instance with the code.</returns>
    public static ScriptStorage CreateStorage(Uri ownerUri, Script code)
    {
      var storage = new ScriptStorage(ownerUri, code);
      s_scriptStorages.Add(storage);
      return storage;
    }

    /// <summary>
    /// Removes an existing temporary Grasshopper script storage.
    /// </summary>
    /// <param name="storage">Storage to remove from site.</param>
    public static void RemoveStorage(IStorage storage)
    {
      if (storage is null)
      {
        return;
      }

      // Matching is by URI only, so any storage with the same URI removes the listed entry, and
      // only the first match is removed when URIs repeat.
      var scriptStorage = s_scriptStorages.FirstOrDefault(s => s.Uri == storage.Uri);
      if (scriptStorage is not null)
      {
        s_scriptStorages.Remove(scriptStorage);
      }
    }

    static ScriptStorageSite()
    {
      // Registration happens the first time the type is touched, so the site becomes reachable by
      // the editor as soon as any static member runs.
      RhinoCode.StorageSites.Register(new ScriptStorageSite());
    }

    public override StorageSiteIdentity Id { get; } =
      new StorageSiteIdentity("Grasshopper RhinoCode", "teltera.gh1.grasshopper");

    public ScriptStorageSite()
      : base(schemes: new[] {"rhinocode"})
    {
    }

    public override bool IsReadOnly => false;

    public override ILibrary Query(Uri uri, LanguageSpec languageSpec) => null;

    public override IFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec) => null;

    /// <summary>
    /// Only storages added through CreateStorage are reported; nothing is looked up elsewhere.
    /// </summary>
    public override bool Exists(Uri uri) => s_scriptStorages.Select(s => s.Uri).Contains(uri);

    public override ScriptStorage Load(Uri uri) => s_scriptStorages.FirstOrDefault(s => s.Uri.Equals(uri));

    /// <summary>
    /// Storages are created only through CreateStorage, so storing, moving and deleting by URI
    /// always fail.
    /// </summary>
    public override ScriptStorage Store(Uri uri) => null;

    public override bool Move(Uri uri, Uri newUri) => false;

    public override bool Delete(Uri uri) => false;

    public override bool CanOpen<TParent>() =>
      // This cannot be opened from a file location.
      false;

    public override IStorageSiteContext Open<TParent>(TParent parent, StorageSiteTheme theme) => null;
  }
}
