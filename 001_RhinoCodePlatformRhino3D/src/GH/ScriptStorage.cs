/*
 * Storage for a script embedded under an owner URI, addressed by the script's id in lower case.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH;

public class ScriptStorage : Template.Storage
{
  public new string Title
  {
    get => base.Title;
    // A null title becomes Untitled; an empty string is kept.
    set => base.Title = value ?? "Untitled";
  }

  public ScriptStorage(Uri ownerUri, Script script) : base(script, CreateStorageUri(ownerUri, string.Empty, script.Id))
  {
  }

  static Uri CreateStorageUri(Uri ownerUri, string path, Guid id)
  {
    // The id is appended straight to ownerUri's text, so it forms its own segment only if ownerUri
    // ends in a separator.
    if (string.IsNullOrEmpty(path))
      return new Uri($"{ownerUri}{id.ToString().ToLower()}");
    else
      return new Uri($"{ownerUri}{path.ToRelativePath().ToDirectoryPath()}{id.ToString().ToLower()}");
  }
}
