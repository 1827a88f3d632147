using Grasshopper.Kernel;


namespace RhinoCodePluginGH.Parameters;

/// <summary>
/// Public properties and methods of a
/// Rhino Code Script Library Parameter.
/// </summary>
public sealed class ScriptLibraryParam: BaseScriptLibraryParam
{
    /// <summary>
    /// The guid string identifies this parameter type in saved documents and must not change.
    /// </summary>
    public ScriptLibraryParam() : base(
        "b256e55c-572b-4b8a-83bf-1cb0015968f0",
        "ScriptLibraryParam",
        "Script Library",
        "L",
        "Script library parameter",
        "Maths",
        "Script")
    { }

    /// <summary>
    /// Hidden from the toolbar; meant to be created in code.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.hidden;
}
