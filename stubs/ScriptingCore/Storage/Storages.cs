// Stands in for the scripting runtime's storages: a place a code's bytes are loaded from and stored to (a file here, or memory until a new code is saved).
using System;
using System.IO;
using System.Text;

namespace Rhino.Runtime.Code.Storage
{
  public sealed class StorageSiteIdentity
  {
    public string Name { get; }
    public string Id { get; }

    public StorageSiteIdentity(string name, string id)
    {
      Name = name;
      Id = id;
    }

    public override string ToString() => $"{Name} ({Id})";
  }

  public partial class StorageData
  {
    public static StorageData Empty { get; } = new StorageData(Array.Empty<byte>());

    public byte[] Bytes { get; }

    public StorageData(byte[] bytes) { Bytes = bytes ?? Array.Empty<byte>(); }
  }

  /// <summary>Storage bytes read as text (UTF-8 unless told otherwise).</summary>
  public partial class StorageCharData : StorageData
  {
    public StorageCharData(string text, Encoding encoding) : base((encoding ?? new UTF8Encoding(false)).GetBytes(text ?? string.Empty)) { }

    public StorageCharData(string text) : this(text, null) { }

    public static string GetCharacters(StorageData data, Encoding encoding) => (encoding ?? Encoding.UTF8).GetString(data.Bytes);

    /// <summary>The bytes the text is stored as (UTF-8).</summary>
    public static byte[] GetBytes(string text) => new UTF8Encoding(false).GetBytes(text ?? string.Empty);
  }

  /// <summary>What a storage held when it was last loaded.</summary>
  public sealed class StorageState
  {
    public Uri Uri { get; }
    public StorageData Data { get; }

    public StorageState(Uri uri, StorageData data)
    {
      Uri = uri;
      Data = data;
    }
  }

  public interface IStorage
  {
    Uri Uri { get; }
    string Title { get; }
    bool IsReadOnly { get; }
    StorageState Load();
    /// <summary>What the storage held when it was last loaded or stored (null before either).</summary>
    StorageState LastState { get; }
    void Store(StorageData data);
    /// <summary>Raised while Events is on.</summary>
    event Local.StorageChangedEventHandler Changed;
    bool Events { get; set; }
    StorageEventFilter EventsFilter { get; set; }
  }

  public abstract partial class Storage : IStorage
  {
    public abstract Uri Uri { get; protected set; }
    public virtual string Title { get; protected set; }
    public bool IsReadOnly { get; protected set; }

    public StorageState Load() => LastState = new StorageState(Uri, LoadData());

    public StorageState LastState { get; private set; }

    public event Local.StorageChangedEventHandler Changed;

    /// <summary>A storage that does not watch its source raises no changes.</summary>
    public virtual bool Events { get; set; }

    /// <summary>Which changes the storage watches for while Events is on.</summary>
    public virtual StorageEventFilter EventsFilter { get; set; } = StorageEventFilter.Changes;

    protected void OnChanged(Local.StorageChangedEventArgs args) => Changed?.Invoke(this, args);

    public void Store(StorageData data)
    {
      if (IsReadOnly)
        throw new ReadOnlyStorageException();
      StoreData(data);
      LastState = new StorageState(Uri, data);
    }

    protected abstract StorageData LoadData();

    protected abstract void StoreData(StorageData data);
  }

  /// <summary>A file on this machine.</summary>
  public sealed partial class FileStorage : Storage
  {
    public override Uri Uri { get; protected set; }

    public FileStorage(string path) : this(new Uri(Path.GetFullPath(path))) { }

    public FileStorage(Uri uri)
    {
      if (!uri.IsFile)
        throw new ArgumentException($"Uri is not a file path: {uri}", nameof(uri));
      Uri = uri;
      Title = Path.GetFileName(uri.LocalPath);
      IsReadOnly = File.Exists(uri.LocalPath) && new FileInfo(uri.LocalPath).IsReadOnly;
    }

    protected override StorageData LoadData() => new StorageData(File.ReadAllBytes(Uri.LocalPath));

    protected override void StoreData(StorageData data) => File.WriteAllBytes(Uri.LocalPath, data.Bytes);
  }

  /// <summary>The storage a new code has until it is saved somewhere: writable, its data kept in memory under a memory uri.</summary>
  public sealed class UnsavedStorage : Storage
  {
    StorageData m_data = StorageData.Empty;

    public override Uri Uri { get; protected set; }

    public UnsavedStorage(Uri uri) { Uri = uri; }

    protected override StorageData LoadData() => m_data;

    protected override void StoreData(StorageData data) => m_data = data;
  }

  public sealed class ReadOnlyStorageException : Exception
  {
    public ReadOnlyStorageException() : base("Storage is read-only") { }
  }

  public sealed class StorageSiteException : Exception
  {
    public Uri Uri { get; }

    /// <summary>The uri the site failed on.</summary>
    public Uri TargetUri => Uri;

    public StorageSiteException(string message, Uri uri, Exception inner) : base(message, inner) { Uri = uri; }

    public StorageSiteException(string message, Uri uri) : this(message, uri, null) { }
  }
}
