/*
 * Adapts a Grasshopper type hint into a script parameter converter. The hint does the casting, a
 * fresh Grasshopper parameter of TParam supplies the icon and description, and TType sets the
 * target type and its name. Subclasses only choose the three types and a category.
 */
using System;
using System.Drawing;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  /// <summary>
  /// Generic converter augmenter that uses Grasshopper type hints.
  /// </summary>
  public abstract class BaseHintWrapper<THint, TParam, TType>
    : IParamValueConverter
    where THint : Grasshopper.Kernel.Parameters.IGH_TypeHint, new()
    where TParam : IGH_Param, new()
  {
    private readonly THint _hint;

    public ParamConverterIdentity Id { get; }

    public ImageSet Image { get; }

    public BaseHintWrapper(
      string category,
      Guid id = default,
      string name = null,
      string icon = null)
    {
      _hint = new THint();

      // A default id or an empty name falls back to the hint's own id and type name, so a subclass
      // that passes neither reuses the hint's identity.
      if (id == default) { id = _hint.HintID; }
      if (string.IsNullOrEmpty(name)) { name = _hint.TypeName; }

      Id = new ParamConverterIdentity(id, name, "teltera.hint.gh1");

      var param = new TParam();

      Category = category;
      Image = ConverterUtils.GetParamImage(param, icon);
      Description = ConverterUtils.GetParamDescription(param);
      TargetType = new ParamType(typeof(TType));
      TypeName = TargetType.Name;
    }

    public ParamType TargetType { get; }
    public string Category { get; }
    public string Description { get; }
    public string TypeName { get; protected set; }

    public virtual bool Cast(ConvertDirection direction, object data, out object target)
    {
      // A null value going outgoing succeeds without reaching the hint. All other data, including
      // an incoming null, is decided by the hint's Cast.
      if (data == null && direction == ConvertDirection.Outgoing)
      {
        target = data;
        return true;
      }
      return _hint.Cast(data, out target);
    }
  }
}
