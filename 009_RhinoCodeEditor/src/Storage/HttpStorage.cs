/*
 * Read-only storage for documents fetched over http or https. The constructor rejects other
 * schemes, takes the title from the last path segment and calls Load. LoadData downloads the body
 * with a GET, and StoreData always throws. Fetch uses the same SendRequest with a HEAD to test
 * existence, and both block with a one-second timeout.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace RhinoCodeEditor.Storage;

sealed class HttpStorage: Rhino.Runtime.Code.Storage.Storage
{
  public static string[] HttpSchemes { get; } = ["http", "https"];

  public override Uri Uri { get; protected set; }

  public HttpStorage(Uri uri)
  {
    // Scheme matching ignores case, so HTTPS and https are both accepted.
    if (!HttpSchemes.Any((string s) => uri.Scheme.Equals(s, StringComparison.OrdinalIgnoreCase)))
    {
      throw new Exception("Uri is not of HTTP scheme");
    }
    
    Uri = uri;
    // Example: a path of /docs/readme.md gives the title readme.md.
    Title = Path.GetFileName(Uri.LocalPath);
    IsReadOnly = true;
    
    Load();
  }
  
  public static bool Fetch(Uri uri)
  {
    return SendRequest(HttpMethod.Head, uri).IsSuccessStatusCode;
  }

  public static HttpResponseMessage SendRequest(HttpMethod method, Uri uri)
  {
    // Creates a new client for each request and disposes it when the method returns, while the
    // response is handed back to the caller.
    using var client = new HttpClient()
    {
      Timeout = TimeSpan.FromMilliseconds(1000)
    };

    using var request = new HttpRequestMessage(method, uri);

    request.Headers.Add("Accept", "application/text");

    // Blocks the calling thread until the response arrives or the timeout cancels the request.
    return client.SendAsync(request).GetAwaiter().GetResult();
  }

  protected override StorageData LoadData()
  {
    var response = SendRequest(HttpMethod.Get, Uri);

    // Only a successful status is accepted; otherwise the request is treated as failed.
    response.EnsureSuccessStatusCode();
    return new StorageData(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
  }
  
  protected override void StoreData(StorageData data)
  {
    throw new ReadOnlyStorageException();
  }
}
