/*
 * Registers the file and web storage sites and the Markdown language with RhinoCode. Each is
 * checked first, so calling Activate more than once adds no duplicates.
 */
using RhinoCodeEditor.Markdown;
using RhinoCodeEditor.Storage;

namespace RhinoCodeEditor;

public static class RhinoCodeEto
{
  public static void Activate()
  {
    if (!RhinoCode.StorageSites.Contains<FileStorageSite>())
    {
      RhinoCode.StorageSites.Register(new FileStorageSite());
    }

    if (!RhinoCode.StorageSites.Contains<HttpStorageSite>())
    {
      RhinoCode.StorageSites.Register(new HttpStorageSite());
    }

    if (!RhinoCode.Languages.Contains<MarkdownLanguage>())
    {
      RhinoCode.Languages.Register(new MarkdownLanguage());
    }
  }
}
