// Stands in for the scripting runtime's uri helpers: relative uris and the extension of a uri's last segment.
using System;
using System.IO;

namespace Rhino.Runtime.Code.Storage
{
  public static class UriExtensions
  {
    /// <summary>The uri relative to this one, unescaped ("shared/a b.txt"); a uri on another root stays as it is.</summary>
    public static Uri GetRelativeUri(this Uri baseUri, Uri uri)
    {
      Uri relative = baseUri.MakeRelativeUri(uri);
      return relative.IsAbsoluteUri ? relative : new Uri(Uri.UnescapeDataString(relative.OriginalString), UriKind.Relative);
    }

    /// <summary>The extension of the uri's last segment with its dot (".py"), or empty.</summary>
    /// <summary>A uri naming a folder: ending in a slash, or a local path that is a folder.</summary>
    public static bool IsDirectoryUri(this Uri uri) =>
      uri.OriginalString.EndsWith("/", StringComparison.Ordinal) || (uri.IsAbsoluteUri && uri.IsFile && System.IO.Directory.Exists(uri.LocalPath));

    public static string GetEndpointExt(this Uri uri)
    {
      string path = uri.IsAbsoluteUri ? Uri.UnescapeDataString(uri.AbsolutePath) : uri.OriginalString;
      return Path.GetExtension(path.TrimEnd('/'));
    }
  }
}
