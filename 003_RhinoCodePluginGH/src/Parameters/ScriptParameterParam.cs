/*
 * A hidden Grasshopper parameter that holds ScriptParameterType items with item access. It derives
 * from GH_Param, so it has none of the persistent data, menus or watching of the script
 * parameters.
 */
using System;
using System.Runtime.InteropServices;

using Grasshopper.Kernel;

using RhinoCodePluginGH.Types;

namespace RhinoCodePluginGH.Parameters;

/// <summary>
/// Public properties and methods of a
/// Rhino Code Script Input/Output Parameter.
/// </summary>
public sealed class ScriptParameterParam: GH_Param<ScriptParameterType>
{
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    /// <summary>
    /// A fixed ComponentGuid lets Grasshopper match this type when files are loaded.
    /// </summary>
    public override Guid ComponentGuid { get; } = new Guid("791ad613-4da4-4f2f-97b7-d3855c1bba98");
    protected override System.Drawing.Bitmap Icon { get; }

    public ScriptParameterParam() : base(
        "Script Input/Output Parameter",
        "SP",
        "Script input or output parameter",
        "Maths",
        "Script",
        GH_ParamAccess.item)
    {
        // Reuses the "ScriptParam" icon resource.
        Icon = AssemblyResources.GetBitmap(GetType().Assembly, "ScriptParam");
    }
}
