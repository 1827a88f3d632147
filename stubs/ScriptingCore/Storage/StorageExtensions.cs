// Stands in for the scripting runtime's storage reachability check: whether the thing a uri names can be reached in time.
using System;
using System.IO;
using System.Net;

namespace Rhino.Runtime.Code.Storage
{
  public static class StorageExtensions
  {
    /// <summary>A uri from a uri text or a path (absolute paths as file uris, others relative); null when the text is neither.</summary>
    public static Uri ToUri(string text)
    {
      if (string.IsNullOrWhiteSpace(text))
        return null;
      if (Path.IsPathRooted(text) && Uri.TryCreate(Path.GetFullPath(text), UriKind.Absolute, out var file))
        return file;
      return Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out var uri) ? uri : null;
    }

    /// <summary>A file uri is reachable when the file exists; a web uri when it answers a HEAD request within the timeout.</summary>
    public static bool IsReachable(Uri uri, TimeSpan timeout)
    {
      if (uri is null || !uri.IsAbsoluteUri)
        return false;
      if (uri.IsFile)
        return File.Exists(uri.LocalPath);
      try
      {
        var request = WebRequest.Create(uri);
        request.Method = "HEAD";
        request.Timeout = (int)timeout.TotalMilliseconds;
        using (request.GetResponse())
          return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
