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
  }
}
