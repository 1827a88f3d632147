/*
 * Converters between Grasshopper's model parameters and the model types content, instance
 * definition, layer and object. All four Cast methods follow one sequence: a null is passed
 * through only for the ToTarget direction, then a direct cast or type test is tried, then the
 * value is asked, as a Grasshopper goo, to cast itself. When every step fails, Cast returns false
 * and the target stays null.
 */
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Model.Params;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

public sealed class ModelContentConverter : BaseModelConverter<Param_ModelContent>
{
  public ModelContentConverter() : base(
    new ParamConverterIdentity(new Guid("510F41C7-7B4B-4C71-900E-7602EA8AF6FF"), "Content", "teltera.gh1.rhino"),
    typeof(ModelContent), "[Debug] Model Content")
  {}

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    target = null;
    // For the other direction a null is not accepted here and goes on to the checks below.
    if (data is null && ConvertDirection.ToTarget == direction)
    {
      target = data;
      return true;
    }
    // The content converter reuses ModelObject.Cast, so anything that call recognizes comes out as
    // a ModelObject.
    if (ModelObject.Cast(data) is { } obj)
    {
      target = obj;
      return true;
    }
    // Goo that ModelObject.Cast does not take can still turn itself into general model content.
    if (data is IGH_Goo goo && goo.CastTo<ModelContent>(out var content))
    {
      target = content;
      return true;
    }
    return false;
  }
}

public sealed class ModelInstanceDefinitionConverter : BaseModelConverter<Param_ModelInstanceDefinition>
{
  public ModelInstanceDefinitionConverter() : base(
    new ParamConverterIdentity(new Guid("752C9E06-4718-491A-87E0-0C3B1149A84F"), "Instance Definition", "teltera.gh1.rhino"),
    typeof(ModelInstanceDefinition), "[Debug] Model Content")
  {}

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    target = null;
    if (data is null && ConvertDirection.ToTarget == direction)
    {
      target = data;
      return true;
    }
    // A value that is already an instance definition is returned as it is, before the goo cast to an
    // instance definition is tried.
    if (data is ModelInstanceDefinition definition)
    {
      target = definition;
      return true;
    }
    // CastTo lets the wrapped goo convert itself; a goo that cannot yields false.
    if (data is IGH_Goo goo && goo.CastTo<ModelInstanceDefinition>(out var instanceDef))
    {
      target = instanceDef;
      return true;
    }
    return false;
  }
}

public sealed class ModelLayerConverter : BaseModelConverter<Param_ModelLayer>
{
  public ModelLayerConverter() : base(
    new ParamConverterIdentity(new Guid("FE9783A5-A5AC-49FC-A0ED-E852A26B33A8"), "Layer", "teltera.gh1.rhino"),
    typeof(ModelLayer), "[Debug] Model Content")
  {}

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    target = null;
    if (data is null && ConvertDirection.ToTarget == direction)
    {
      target = data;
      return true;
    }
    // Layers first go through ModelLayer.Cast; the goo branch below reuses the same variable as
    // its out target.
    if (ModelLayer.Cast(data) is { } layer)
    {
      target = layer;
      return true;
    }
    if (data is IGH_Goo goo && goo.CastTo<ModelLayer>(out layer))
    {
      target = layer;
      return true;
    }
    return false;
  }
}

public sealed class ModelObjectConverter : BaseModelConverter<Param_ModelObject>
{
  public ModelObjectConverter() : base(
    new ParamConverterIdentity(new Guid("E30BE1CF-2E29-495D-ACD3-247D7E3AC7CF"), "Object", "teltera.gh1.rhino"),
    typeof(ModelObject), "[Debug] Model Content")
  {}

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    target = null;
    if (data is null && ConvertDirection.ToTarget == direction)
    {
      target = data;
      return true;
    }
    if (ModelObject.Cast(data) is { } obj)
    {
      target = obj;
      return true;
    }
    // Only reached when ModelObject.Cast gave nothing, so the goo's own conversion is the last
    // attempt.
    if (data is IGH_Goo goo && goo.CastTo<ModelObject>(out obj))
    {
      target = obj;
      return true;
    }
    return false;
  }
}
