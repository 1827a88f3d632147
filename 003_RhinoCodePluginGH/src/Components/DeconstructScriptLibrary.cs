/*
 * Hidden component that splits a script library into its base, its language specification and the
 * list of scripts it holds, each script wrapped so it can flow into script parameters.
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
  public sealed class DeconstructScriptLibrary : GH_Component
  {
    /// <summary>
    /// The fixed GUID identifies this component in saved documents.
    /// </summary>
    public override Guid ComponentGuid => new Guid("ae3b6678-0856-4e38-8100-3e31ceb6779b");

    protected override Bitmap Icon => AssemblyResources.GetBitmap(GetType().Assembly, "ScriptLibraryParamDeconstruct");

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public DeconstructScriptLibrary()
      : base("Script Library (Deconstruct)", "DSL", "Deconstruct script library", "Maths", "Script")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddParameter(new ScriptLibraryParam());
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddTextParameter("Base", "B", "Library base", GH_ParamAccess.item);
      pManager.AddTextParameter("Language Spec", "LS", "Library language spec", GH_ParamAccess.item);
      pManager.AddParameter(new ScriptParam(), "Scripts", "S", "Library scripts", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var libraryType = new ScriptLibraryType();
      // Without a library value, an error is reported and the outputs stay unset.
      if (DA.GetData(0, ref libraryType))
      {
        Grasshopper1ScriptLibrary library = libraryType.Value;
        DA.SetData(0, library.Base.ToString());
        DA.SetData(1, library.LanguageSpec.ToString());
        // The library is enumerated and each item is cast to Grasshopper1Script before being
        // wrapped as a ScriptType.
        DA.SetDataList(2, library.Cast<Grasshopper1Script>().Select(s => new ScriptType(s)));
        return;
      }

      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to collect input script library");
    }
  }
}
