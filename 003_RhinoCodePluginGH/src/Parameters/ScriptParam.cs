using Grasshopper.Kernel;

namespace RhinoCodePluginGH.Parameters;

/// <summary>
/// Public properties and methods of a
/// Rhino Code Script Parameter.
/// </summary>
public sealed class ScriptParam: BaseScriptParam
{
    /// <summary>
    /// The guid string identifies this parameter type in saved documents and must not change.
    /// </summary>
    public ScriptParam() : base(
        "0b057941-4ed8-4cde-9c90-bacf7ba51cb7",
        "ScriptParam",
        "Script Source",
        "S",
        "Script source parameter",
        "Maths",
        "Script")
    { }

    /// <summary>
    /// Hidden from the toolbar; meant to be created in code.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.hidden;
}
