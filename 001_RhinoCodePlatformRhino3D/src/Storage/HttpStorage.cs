using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using System;
using System.Linq;
using System.Net.Http;

namespace RhinoCodePlatform.Rhino3D.Storage
{
  internal sealed class HttpStorage : Rhino.Runtime.Code.Storage.Storage
  {
    public override Uri Uri { get; protected set; }
    public override string Title { get; protected set; }

    public HttpStorage(Uri uri)
    {
      if (uri is null)
      {
        throw new ArgumentNullException(nameof(uri));
      }

      // For example, "HTTPS" is accepted, while "ftp" or "file" throws.
      if (!HttpSchemes.Any(s => uri.Scheme.Equals(s, StringComparison.OrdinalIgnoreCase)))
      {
        throw new Exception("Uri is not of HTTP scheme");
      }

      SetUriAndTitle(uri);

      // IsReadOnly is set before InitState, so the state is initialized for storage that is
      // already read-only.
      IsReadOnly = true;
      InitState(uri);
    }

    public static bool Fetch(Uri uri)
    {
      return RhinoCode.IsWebConnected(uri.ToString());
    }

    public static HttpResponseMessage SendRequest(HttpMethod method, Uri uri)
    {
      using (var client = new HttpClient())
      using (var request = new HttpRequestMessage(method, uri))
      {
        request.Headers.Add(
          "User-Agent",
          $"Rhino3D / {Rhino.RhinoApp.Version} rhinocodeplatform.rhino3d"
          );

        request.Headers.Add(
          "Accept",
          "*/*"
          );

        // .Result blocks until the response arrives. The client and the request are disposed on
        // return, while the response passes to the caller undisposed.
        return client.SendAsync(request).Result;
      }
    }

    public static string[] HttpSchemes { get; } = new string[] { "http", "https" };

    public override DateTime GetLastWrite()
    {
      throw new ReadOnlyStorageException();
    }

    protected override StorageData LoadData()
    {
      // General web connectivity is checked against a fixed public address before the target is
      // contacted. This failure raises StorageException without an inner exception.
      if (!RhinoCode.IsWebConnected("https://www.google.com"))
      {
        throw new StorageException(
          $"Error fetching {Uri}");
      }

      // Any failure, including an HTTP response with an unsuccessful status code, raises an
      // exception; all exceptions are wrapped as StorageException for the caller.
      try
      {
        var response = SendRequest(HttpMethod.Get, Uri);
        response.EnsureSuccessStatusCode();
        var content = response.Content.ReadAsByteArrayAsync().Result;
        return new StorageData(content);
      }
      catch (Exception e)
      {
        throw new StorageException(
          $"Error fetching {Uri}", e);
      }
    }

    protected override void StoreData(StorageData data)
    {
      throw new ReadOnlyStorageException();
    }
  }
}
