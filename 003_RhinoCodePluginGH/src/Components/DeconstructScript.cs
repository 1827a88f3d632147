/*
 * Hidden Grasshopper component that takes one script value and spreads its properties over
 * thirteen outputs. These are its id, language, title, text, signature, storage uri and environ
 * id, its visible inputs and outputs, the three marshalling switches, and whether compiled code
 * exists. Registration fixes the output order, and SolveInstance writes each property to the
 * matching index, so the two must be changed together.
 */
using System;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;

using RhinoCodePlatform.Rhino3D.Languages.GH1;

using RhinoCodePluginGH.Parameters;
using RhinoCodePluginGH.Properties;
using RhinoCodePluginGH.Types;

namespace RhinoCodePluginGH.Components
{
  public sealed class DeconstructScript : GH_Component
  {
    /// <summary>
    /// The fixed GUID identifies this component in saved documents, so changing it stops existing
    /// files from finding it.
    /// </summary>
    public override Guid ComponentGuid => new Guid("6a69a1bf-e2f6-4022-a407-08e93ac601ea");

    protected override Bitmap Icon => AssemblyResources.GetBitmap(GetType().Assembly, "ScriptParamDeconstruct");

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public DeconstructScript()
      : base("Script Source (Deconstruct)", "DS", "Deconstruct script source", "Maths", "Script")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddParameter(new ScriptParam());
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter("Id", "ID", "Script Id", GH_ParamAccess.item);
      pManager.AddTextParameter("Language Spec", "LS", "Script language specification", GH_ParamAccess.item);
      pManager.AddTextParameter("Title", "T", "Script title", GH_ParamAccess.item);
      pManager.AddTextParameter("Text", "X", "Script text", GH_ParamAccess.item);
      pManager.AddTextParameter("Signature", "S", "Script text signature", GH_ParamAccess.item);
      pManager.AddTextParameter("Uri", "U", "Script storage uri", GH_ParamAccess.item);
      pManager.AddTextParameter("EnvironId", "E", "Script environ id", GH_ParamAccess.item);
      // Inputs and outputs are list outputs of script parameter values, unlike the single-item
      // text and boolean outputs around them.
      pManager.AddParameter(new ScriptParameterParam(), "Inputs", "IN", "Script inputs", GH_ParamAccess.list);
      pManager.AddParameter(new ScriptParameterParam(), "Outputs", "OUT", "Script outputs", GH_ParamAccess.list);
      pManager.AddBooleanParameter("Marshall Inputs", "M_IN", "Marshalls inputs from dotnet types into language-native types", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Marshall Outputs", "M_OUT", "Marshalls outputs from language-native types into dotnet types", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Marshall Guids", "M_ID", "Marshalls Rhino elements to and from guids for RhinoScript interoperability", GH_ParamAccess.item);
      pManager.AddBooleanParameter("IsCached", "IC", "Script is compiled and cached", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var scriptType = new ScriptType();
      // When no script is collected, an error is reported and no outputs are set.
      if (DA.GetData(0, ref scriptType))
      {
        Grasshopper1Script script = scriptType.Value;
        DA.SetData(0, script.Id);
        DA.SetData(1, script.LanguageSpec.ToString());
        DA.SetData(2, script.Title);
        DA.SetData(3, script.Text);
        DA.SetData(4, script.Signature);
        DA.SetData(5, script.Uri);
        DA.SetData(6, script.EnvironId);
        // Hidden parameters are left out, so these lists can be shorter than the script's full
        // Inputs and Outputs; each remaining parameter is wrapped as a ScriptParameterType.
        DA.SetDataList(7, script.Inputs.Where(p => !p.IsHidden).Select(p => new ScriptParameterType(p)));
        DA.SetDataList(8, script.Outputs.Where(p => !p.IsHidden).Select(p => new ScriptParameterType(p)));
        DA.SetData(9, script.MarshInputs);
        DA.SetData(10, script.MarshOutputs);
        DA.SetData(11, script.MarshGuids);
        // The IsCached output carries script.HasCode.
        DA.SetData(12, script.HasCode);
        return;
      }

      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to collect input script");
    }
  }
}
