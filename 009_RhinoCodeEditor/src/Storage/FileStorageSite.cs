/*
 * Serves file: URIs to RhinoCode by opening local files as FileStorage and local folders as
 * directory libraries. Eto dialogs for choosing paths come from FileStorageSiteContext. Load and
 * Store both build a FileStorage for the URI and wrap any failure in a StorageSiteException that
 * names it. Move and Delete act on the local path directly.
 */
using Eto.Forms;

namespace RhinoCodeEditor.Storage;

sealed class FileStorageSite: StorageSite<FileStorage>
{
  public override StorageSiteIdentity Id { get; } = new("File", "teltera.eto.file");
  
  public FileStorageSite() : base([Uri.UriSchemeFile]) { }
  
  /// <summary>
  /// Never assigned, so it stays false and the site reports itself as writable.
  /// </summary>
  public override bool IsReadOnly { get; }

  /// <summary>
  /// A non-file URI, or one that names neither an existing file nor an existing folder, gives null.
  /// </summary>
  public override ILibrary Query(Uri uri, LanguageSpec languageSpec)
  {
    if (uri.IsFile)
    {
      if (File.Exists(uri.LocalPath))
      {
        throw new LibraryException("uri does not represent a path");
      }

      if (Directory.Exists(uri.LocalPath))
      {
        return new SiteDirectoryLibrary(uri, languageSpec);
      }
    }

    return null;
  }
  
  public override bool Exists(Uri uri)
  {
    // Only existing files count; a path to a folder returns false.
    return Handles(uri) && File.Exists(uri.LocalPath);
  }
  
  public override FileStorage Load(Uri uri)
  {
    try
    {
      return CreateStorage(uri);
    }
    catch (Exception ex)
    {
      throw new StorageSiteException($"Error loading from {uri}", uri, ex);
    }
  }

  public override FileStorage Store(Uri uri)
  {
    try
    {
      return CreateStorage(uri);
    }
    catch (Exception ex)
    {
      throw new StorageSiteException($"Error storing to {uri}", uri, ex);
    }
  }

  public override bool Move(Uri uri, Uri newUri)
  {
    // Returns true whenever File.Move does not throw; its exceptions reach the caller unwrapped,
    // unlike those from Load and Store.
    File.Move(uri.LocalPath, newUri.LocalPath);
    return true;
  }

  public override bool Delete(Uri uri)
  {
    File.Delete(uri.LocalPath);
    return true;
  }
  
  public override Type[] GetContextTypes()
  {
    return [typeof(Form)];
  }

  public override IStorageSiteContext<TControl> CreateContext<TControl>(TControl parent, StorageSiteContextTheme b)
  {
    // A context is made only when TControl can hold a Form and the parent actually is one;
    // otherwise null is returned.
    return typeof(TControl).IsAssignableFrom(typeof(Form)) && parent is Form form ? (IStorageSiteContext<TControl>) (object) new FileStorageSiteContext(this, form) : null;
  }

  private static FileStorage CreateStorage(Uri uri)
  {
    return new FileStorage(uri);
  }

  public sealed class SiteDirectoryLibrary : DirectoryLibrary<StorageEntry>
  {
    public SiteDirectoryLibrary(Uri baseUri, LanguageSpec langSpec) : base(baseUri, langSpec)
    {
      UpdateBasePath();
    }

    /// <summary>
    /// Wraps each path the library produces as a StorageEntry.
    /// </summary>
    protected override StorageEntry CreateEntry(Uri path)
    {
      return new StorageEntry(path);
    }
  }
}
