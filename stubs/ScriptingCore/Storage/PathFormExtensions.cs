// Stands in for the scripting runtime's path form helpers: relative paths and directory paths with forward slashes.
namespace Rhino.Runtime.Code.Storage
{
  public static class PathFormExtensions
  {
    /// <summary>The path with forward slashes and no leading slash ("a/b").</summary>
    public static string ToRelativePath(this string path) => path.Replace('\\', '/').TrimStart('/');

    /// <summary>The path ending in one forward slash ("a/b/").</summary>
    public static string ToDirectoryPath(this string path) => path.Replace('\\', '/').TrimEnd('/') + "/";
  }
}
