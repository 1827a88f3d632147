// Stands in for the scripting runtime's console HTTP storage site: codes at http and https addresses, read (not written) when loaded, for the host the site is made for.
using System;
using System.Net;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage.Remote
{
  public sealed class ConsoleHttpStorageSite : IStorageSite
  {
    readonly Host m_host;

    public ConsoleHttpStorageSite(Host host) { m_host = host; }

    public StorageSiteIdentity Id { get; } = new StorageSiteIdentity("Console HTTP", "console-http");

    public bool CanOpen(Uri uri) => uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

    public IStorage CreateStorage(Uri uri) => CanOpen(uri) ? new HttpStorage(uri, m_host) : null;

    public bool Exists(Uri uri) => CanOpen(uri) && RhinoCode.IsWebConnected(uri.ToString());

    /// <summary>Addresses are not browsed: there are no folders to list.</summary>
    public IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec) => null;

    public IFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec) => null;

    public bool Move(Uri uri, Uri newUri) => false;

    public bool Delete(Uri uri) => false;

    public Type[] GetContextTypes() => Type.EmptyTypes;

    public IStorageSiteContext<TControl> Open<TControl>(TControl parent, StorageSiteTheme theme) => throw new NotSupportedException();

    /// <summary>The code at an address, fetched with the host's name and version as the user agent.</summary>
    sealed class HttpStorage : Storage
    {
      readonly Host m_host;

      public override Uri Uri { get; protected set; }

      public HttpStorage(Uri uri, Host host)
      {
        Uri = uri;
        Title = System.IO.Path.GetFileName(uri.AbsolutePath);
        IsReadOnly = true;
        m_host = host;
      }

      protected override StorageData LoadData()
      {
        using (var client = new WebClient())
        {
          client.Headers[HttpRequestHeader.UserAgent] = $"{m_host.Name}/{m_host.Version}";
          return new StorageData(client.DownloadData(Uri));
        }
      }

      protected override void StoreData(StorageData data) => throw new ReadOnlyStorageException();
    }
  }
}
