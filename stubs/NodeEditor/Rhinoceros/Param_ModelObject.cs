// Stands in for the node editor's Grasshopper.Rhinoceros.Model.Params.Param_ModelObject: a parameter holding model objects of the CAD host's document.
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Rhinoceros.Model.Params
{
  public class Param_ModelObject : GH_PersistentParam<IGH_Goo>
  {
    public Param_ModelObject() : base("Model Object", "Object", "Contains a collection of model objects", "Rhino", "Model", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{75d2ec44-3889-4742-bf24-0949a2283b15}");
  }
}
