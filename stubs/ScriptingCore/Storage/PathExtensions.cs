// Stands in for the scripting runtime's path helpers.
using System.IO;

namespace Rhino.Runtime.Code.Storage
{
  public static class PathExtensions
  {
    /// <summary>Creates the folder when it is not there; returns the path.</summary>
    public static string EnsureDirectory(this string path)
    {
      Directory.CreateDirectory(path);
      return path;
    }

    /// <summary>The local path of a file uri, otherwise the uri as text.</summary>
    public static string ToPath(this System.Uri uri) => uri.IsAbsoluteUri && uri.IsFile ? uri.LocalPath : uri.OriginalString;

    /// <summary>Uri equality that holds for two nulls.</summary>
    public static bool TryEquals(this System.Uri uri, System.Uri other) => uri is null ? other is null : uri.Equals(other);
  }
}
