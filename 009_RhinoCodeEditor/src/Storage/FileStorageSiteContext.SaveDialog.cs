using Eto.Forms;

namespace RhinoCodeEditor.Storage;

sealed partial class FileStorageSiteContext
{
  private sealed class FileStorageSaveDialog : SaveFileDialog
  {
    /// <summary>
    /// The title is the file name offered; an empty title leaves it as it is.
    /// </summary>
    public void SetTitle(string title)
    {
      if (!string.IsNullOrEmpty(title))
      {
        FileName = title;
      }
    }
  }
}
