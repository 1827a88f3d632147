using Rhino.PlugIns;

using RhinoCodePlatform.Rhino3D;

namespace RhinoCodePlugin
{
  ///<summary>
  /// The scripting plug-in: loading it starts the scripting platform for editing, as the host does
  /// at start, so its test commands find the languages and the editor ready.
  ///</summary>
  public class RhinoCodePlugin : PlugIn
  {
    public override PlugInLoadTime LoadTime => PlugInLoadTime.AtStartup;

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      Registrar.StartScriptEditing();
      return LoadReturnCode.Success;
    }
  }
}
