// Stands in for the host SDK's data folders: the host's folder under the user's or the machine's application data.
using System;
using System.IO;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static string GetDataDirectory(bool localUser, bool forceDirectoryCreation)
    {
      var root = Environment.GetFolderPath(localUser ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.CommonApplicationData);
      var path = Path.Combine(root, "Host", $"{Version.Major}.0");
      if (forceDirectoryCreation)
        Directory.CreateDirectory(path);
      return path;
    }
  }
}
