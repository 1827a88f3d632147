// Stands in for the scripting runtime's in-process path helpers: a path chosen in a dialog as a uri.
namespace Rhino.Runtime.InProcess
{
  public static class InProcessPaths
  {
    public static System.Uri ToUri(this string path) => Code.Text.TextExtensions.ToUri(path);
  }
}
