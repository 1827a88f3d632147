// Stands in for the scripting runtime's uri endpoint queries: a uri's last segment with its extension, and the folder it sits in.
using System;
using System.IO;

namespace Rhino.Runtime.Code.Storage
{
  public static class UriEndpoints
  {
    /// <summary>The uri's last segment, unescaped ("a b.py" of ".../shared/a%20b.py").</summary>
    public static string GetEndpointTitle(this Uri uri)
    {
      string path = uri.IsAbsoluteUri ? Uri.UnescapeDataString(uri.AbsolutePath) : uri.OriginalString;
      return Path.GetFileName(path.TrimEnd('/', '\\'));
    }

    /// <summary>The folder holding the uri's endpoint, ending in a separator so relative uris resolve inside it.</summary>
    public static Uri GetParentUri(this Uri uri) => new Uri(uri, ".");
  }
}
