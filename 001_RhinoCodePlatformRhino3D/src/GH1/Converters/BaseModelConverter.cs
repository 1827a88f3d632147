using Grasshopper.Kernel;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// Base implementation of a Grasshopper (GH) converter.
/// </summary>
/// <typeparam name="TParam">The GH param. Must have a parameterless ctor.</typeparam>
public abstract class BaseModelConverter<TParam> : ParamValueConverter
  where TParam : IGH_Param, new()
{
  /// <summary>
  /// Initializes <see cref="BaseModelConverter{TParam}"/>
  /// instance with annotations data.
  /// </summary>
  protected BaseModelConverter(
    ParamConverterIdentity id,
    Type type,
    string category)
    : base(id, new ParamType(type))
  {
    // A throwaway param instance supplies the icon and description text.
    var param = new TParam();

    Category = category;
    Image = ConverterUtils.GetParamImage(param);
    Description = ConverterUtils.GetParamDescription(param);
  }
}
