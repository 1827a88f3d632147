// Stands in for the host SDK's file settings: the folders the host searches for files, in order.
using System.Collections.Generic;

namespace Rhino.ApplicationSettings
{
  public static class FileSettings
  {
    static readonly List<string> s_searchPaths = new List<string>();

    public static string[] GetSearchPaths()
    {
      lock (s_searchPaths)
        return s_searchPaths.ToArray();
    }

    /// <summary>Adds the folder at the index (at the end when the index is out of range); its index.</summary>
    public static int AddSearchPath(string folder, int index)
    {
      lock (s_searchPaths)
      {
        if (index < 0 || index > s_searchPaths.Count)
          index = s_searchPaths.Count;
        s_searchPaths.Insert(index, folder);
        return index;
      }
    }
  }
}
