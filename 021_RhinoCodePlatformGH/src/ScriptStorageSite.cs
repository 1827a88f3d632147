/*
 * Registers a storage site with RhinoCode's storage registry the first time the type is used, and
 * answers Exists and Load by searching ScriptStorage objects created through CreateStorage in one
 * static list. The site only resolves storages: Store returns null, Move and Delete report false,
 * Query returns no library and no site context is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Registry;

namespace RhinoCodePlatform.GH;

public class ScriptStorageSite : StorageSite<ScriptStorage>
{
  public override StorageSiteIdentity Id { get; } = new ("Grasshopper RhinoCode", "teltera.grasshopper.rhinocode");

  /// <summary>
  /// Process-wide list shared by every site instance; CreateStorage adds entries and nothing in
  /// this class removes them.
  /// </summary>
  static readonly List<ScriptStorage> s_scriptStorages = new List<ScriptStorage>();
  public static ScriptStorage CreateStorage(Uri ownerUri, Script code)
  {
    var storage = new ScriptStorage(ownerUri, code);
    s_scriptStorages.Add(storage);
    return storage;
  }

  static ScriptStorageSite()
  {
    RhinoCode.StorageSites.Register(new ScriptStorageSite());
  }

  public ScriptStorageSite() : base(new[] { "rhinocode" }, Array.Empty<Uri>())
  { }

  public override bool IsReadOnly => false;

  public override bool Exists(Uri uri)
  {
    return s_scriptStorages.Select(s => s.Uri).Contains(uri);
  }

  public override ScriptStorage? Load(Uri uri)
  {
    // With duplicate URIs the earliest added storage is returned.
    return s_scriptStorages.FirstOrDefault(s => s.Uri.Equals(uri));
  }

  public override ScriptStorage? Store(Uri uri)
  {
    return null;
  }

  public override bool Move(Uri uri, Uri newUri)
  {
    return false;
  }

  public override bool Delete(Uri uri)
  {
    return false;
  }

  public override ILibrary? Query(Uri uri, LanguageSpec languageSpec)
  {
    return null;
  }

  public override Type[] GetContextTypes()
  {
    return Array.Empty<Type>();
  }

  public override IStorageSiteContext<TControl>? CreateContext<TControl>(TControl parent, StorageSiteContextTheme theme) where TControl : default
  {
    return null;
  }
}
