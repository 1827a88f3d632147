// Stands in for the scripting runtime's local file storage site: files and folders on this machine, the base of sites that open their own dialogs over a parent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage.FileSites
{
  public abstract class FileStorageSite : IStorageSite, ISiteOpensOver
  {
    public abstract StorageSiteIdentity Id { get; }
    public virtual bool IsReadOnly => false;

    /// <summary>Whether the site's dialogs open over a TParent.</summary>
    public abstract bool CanOpen<TParent>();
    public abstract IStorageSiteContext Open<TControl>(TControl parent, StorageSiteTheme theme);

    /// <summary>The files of the folder, those of the language only unless it is any.</summary>
    public virtual IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec) => new FolderLibrary(uri, languageSpec);
    public virtual IStorageSiteFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec) => new FolderLibrary(uri, languageSpec);

    /// <summary>The editor's browsers list the folder through the site, loading a folder when it is expanded.</summary>
    IFastLibrary IStorageSite.QueryFast(Uri uri, LanguageSpec languageSpec) => new StorageSiteMutableFastLibrary<StorageEntry>(this, uri, languageSpec, IsReadOnly);

    public virtual bool Exists(Uri uri) => uri.IsFile && (File.Exists(uri.LocalPath) || Directory.Exists(uri.LocalPath));

    /// <summary>A local file's base is the root of its drive.</summary>
    public virtual bool IsBaseOf(Uri uri, out Uri baseUri)
    {
      baseUri = uri.IsAbsoluteUri && uri.IsFile ? new Uri(Path.GetPathRoot(uri.LocalPath)) : null;
      return baseUri is not null;
    }

    public virtual FileStorage Load(Uri uri) => new FileStorage(uri);
    public virtual FileStorage Store(Uri uri) => new FileStorage(uri);

    public virtual bool Move(Uri uri, Uri newUri)
    {
      if (Directory.Exists(uri.LocalPath))
        Directory.Move(uri.LocalPath, newUri.LocalPath);
      else
        File.Move(uri.LocalPath, newUri.LocalPath);
      return true;
    }

    public virtual bool Delete(Uri uri)
    {
      if (Directory.Exists(uri.LocalPath))
        Directory.Delete(uri.LocalPath, true);
      else
        File.Delete(uri.LocalPath);
      return true;
    }

    bool IStorageSite.CanOpen(Uri uri) => uri is not null && uri.IsAbsoluteUri && uri.IsFile;

    IStorage IStorageSite.CreateStorage(Uri uri) => ((IStorageSite)this).CanOpen(uri) ? Load(uri) : null;

    /// <summary>The site answers CanOpen&lt;TParent&gt; itself (the registry asks it).</summary>
    Type[] IStorageSite.GetContextTypes() => Type.EmptyTypes;

    IStorageSiteContext<TControl> IStorageSite.Open<TControl>(TControl parent, StorageSiteTheme theme) => StorageSiteContextOver<TControl>.Of(parent, Open(parent, theme));

    public override string ToString() => Id.ToString();

    sealed class FolderLibrary : DirectoryLibrary<StorageEntry>, IStorageSiteFastLibrary
    {
      public FolderLibrary(Uri baseUri, LanguageSpec languageSpec) : base(baseUri, languageSpec ?? LanguageSpec.Any) { }

      protected override StorageEntry CreateEntry(Uri path) => new StorageEntry(path);
    }
  }
}
