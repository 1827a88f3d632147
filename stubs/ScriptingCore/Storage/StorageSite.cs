// Stands in for the scripting runtime's storage-site base: the uri schemes a site handles, its storages and the dialogs it opens them with.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public abstract class StorageSite<TStorage> : IStorageSite, ISiteOpensOver where TStorage : IStorage
  {
    readonly string[] m_schemes;

    protected StorageSite(string[] schemes) { m_schemes = schemes; }

    /// <summary>A site of the schemes; the roots are the uris it starts browsing from (none are browsed here).</summary>
    protected StorageSite(string[] schemes, Uri[] roots) : this(schemes) { }

    public abstract StorageSiteIdentity Id { get; }
    public abstract bool IsReadOnly { get; }

    /// <summary>True when the uri is absolute and of one of the site's schemes.</summary>
    public bool Handles(Uri uri) => uri is not null && uri.IsAbsoluteUri && m_schemes.Any(s => string.Equals(s, uri.Scheme, StringComparison.OrdinalIgnoreCase));

    public abstract ILibrary Query(Uri uri, LanguageSpec languageSpec);

    /// <summary>A library of the folder that loads its sub-folders when they are expanded, writable unless the site is read-only.</summary>
    public virtual IFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec) => new StorageSiteMutableFastLibrary<StorageEntry>(this, uri, languageSpec, IsReadOnly);
    public abstract bool Exists(Uri uri);
    public abstract TStorage Load(Uri uri);
    public abstract TStorage Store(Uri uri);
    public abstract bool Move(Uri uri, Uri newUri);
    public abstract bool Delete(Uri uri);
    /// <summary>A site answers the control types its dialogs open over, or CanOpen&lt;TParent&gt; and Open in their place.</summary>
    public virtual Type[] GetContextTypes() => Type.EmptyTypes;
    public virtual IStorageSiteContext<TControl> CreateContext<TControl>(TControl parent, StorageSiteContextTheme theme) => null;
    public virtual bool CanOpen<TParent>() => GetContextTypes().Contains(typeof(TParent));

    bool IStorageSite.CanOpen(Uri uri) => Handles(uri);

    IStorage IStorageSite.CreateStorage(Uri uri) => Load(uri);

    /// <summary>The site's dialogs over the parent (the theme is left to the dialogs).</summary>
    public virtual IStorageSiteContext Open<TControl>(TControl parent, StorageSiteTheme theme = StorageSiteTheme.Automatic) =>
      CreateContext(parent, StorageSiteContextTheme.Empty) ?? OpenOver(parent);

    /// <summary>The dialogs over the first control type the site opens over that the parent is (a parent of a subclass of it).</summary>
    IStorageSiteContext OpenOver(object parent) =>
      GetContextTypes().Where(t => t.IsInstanceOfType(parent))
        .Select(t => (IStorageSiteContext)GetType().GetMethod(nameof(CreateContext)).MakeGenericMethod(t).Invoke(this, new[] { parent, StorageSiteContextTheme.Empty }))
        .FirstOrDefault(c => c is not null);

    IStorageSiteContext<TControl> IStorageSite.Open<TControl>(TControl parent, StorageSiteTheme theme) => StorageSiteContextOver<TControl>.Of(parent, Open(parent, theme));

    IStorageSiteLibrary IStorageSite.Query(Uri uri, LanguageSpec languageSpec) => Query(uri, languageSpec);

    bool IStorageSite.Exists(Uri uri) => Exists(uri);

    public override string ToString() => Id.ToString();
  }

  public sealed class StorageSiteContextTheme
  {
    public static StorageSiteContextTheme Empty { get; } = new StorageSiteContextTheme();
  }

  /// <summary>The dialogs of a site, shown over a parent control (a context over a control is one over any type the control is).</summary>
  public interface IStorageSiteContext<out TControl> : IStorageSiteContext
  {
    TControl Parent { get; }
  }

  /// <summary>A site's dialogs, made over a wider control type than the parent they were opened over, handed back over that parent.</summary>
  sealed class StorageSiteContextOver<TControl> : IStorageSiteContext<TControl>
  {
    readonly IStorageSiteContext m_context;

    StorageSiteContextOver(TControl parent, IStorageSiteContext context)
    {
      Parent = parent;
      m_context = context;
    }

    public static IStorageSiteContext<TControl> Of(TControl parent, IStorageSiteContext context) =>
      context is null ? null : context as IStorageSiteContext<TControl> ?? new StorageSiteContextOver<TControl>(parent, context);

    public TControl Parent { get; }
    public IStorage Load(string prompt) => m_context.Load(prompt);
    public IStorage Load(IStorageFilter filter, string prompt) => m_context.Load(filter, prompt);
    public IStorage Load(IEnumerable<IStorageFilter> filters, string prompt) => m_context.Load(filters, prompt);
    public IEnumerable<IStorage> LoadMany(string prompt) => m_context.LoadMany(prompt);
    public IEnumerable<IStorage> LoadMany(IStorageFilter filter, string prompt) => m_context.LoadMany(filter, prompt);
    public IEnumerable<IStorage> LoadMany(IEnumerable<IStorageFilter> filters, string prompt) => m_context.LoadMany(filters, prompt);
    public IStorage Store(string prompt, string title) => m_context.Store(prompt, title);
    public IStorage Store(IStorageFilter filter, string prompt, string title) => m_context.Store(filter, prompt, title);
    public IStorage Store(IEnumerable<IStorageFilter> filters, string prompt, string title) => m_context.Store(filters, prompt, title);
    public Uri GetPath(string prompt) => m_context.GetPath(prompt);
    public void Dispose() => m_context.Dispose();
  }

  public abstract class StorageSiteContext<TControl> : IStorageSiteContext<TControl>
  {
    protected readonly TControl m_parent;

    protected StorageSiteContext() { }

    protected StorageSiteContext(TControl parent) { m_parent = parent; }

    public virtual TControl Parent => m_parent;
    public abstract IStorage Load(string prompt);
    public abstract IStorage Load(IStorageFilter filter, string prompt);
    public abstract IStorage Load(IEnumerable<IStorageFilter> filters, string prompt);
    public abstract IStorage Store(string prompt, string title);
    public abstract IStorage Store(IStorageFilter filter, string prompt, string title);
    public abstract IStorage Store(IEnumerable<IStorageFilter> filters, string prompt, string title);
    public abstract Uri GetPath(string prompt);

    /// <summary>By default the one storage a single load gives, if any.</summary>
    public virtual IEnumerable<IStorage> LoadMany(string prompt) => Many(Load(prompt));
    public virtual IEnumerable<IStorage> LoadMany(IStorageFilter filter, string prompt) => Many(Load(filter, prompt));
    public virtual IEnumerable<IStorage> LoadMany(IEnumerable<IStorageFilter> filters, string prompt) => Many(Load(filters, prompt));

    static IEnumerable<IStorage> Many(IStorage storage) => storage is null ? Enumerable.Empty<IStorage>() : new[] { storage };

    public virtual void Dispose() { }
  }

  public interface IStorageFilter
  {
    string Description { get; }
    bool IsReadOnly { get; }
  }

  /// <summary>Storages whose uri ends in one of the extensions (given without the dot).</summary>
  public sealed class StorageUriExtensionFilter : IStorageFilter, IEquatable<StorageUriExtensionFilter>
  {
    public string Description { get; }
    public string[] Extensions { get; }
    public bool IsReadOnly { get; }

    public StorageUriExtensionFilter(string description, string[] extensions, bool isReadOnly = false)
    {
      Description = description;
      Extensions = extensions.Select(e => e.TrimStart('.')).ToArray();
      IsReadOnly = isReadOnly;
    }

    public bool Equals(StorageUriExtensionFilter other) =>
      other is not null && Description == other.Description && Extensions.SequenceEqual(other.Extensions, StringComparer.OrdinalIgnoreCase);

    public override bool Equals(object obj) => Equals(obj as StorageUriExtensionFilter);

    public override int GetHashCode() => (Description ?? string.Empty).GetHashCode() ^ Extensions.Length;
  }
}
