using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.GH1;

/// <summary>
/// Writes a script archive under a type tag ("script" or "contextual") with its data nested under
/// "script"; readers pick the script kind by the tag.
/// </summary>
public abstract class ScriptArchiveSerializer
{
  public bool TryWrite(IWriter writer, IScriptArchive data)
  {
    if (data is null)
      return false;

    writer.WriteString("type", data.IsContextual ? "contextual" : "script");
    writer.Write("script", data);
    return true;
  }
}
