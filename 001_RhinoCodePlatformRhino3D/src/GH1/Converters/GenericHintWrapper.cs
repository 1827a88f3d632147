using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters
{
  /// <summary>
  /// Provides a generic wrapper for Grasshopper type hints that also need to work as parameter converters.
  /// </summary>
  /// <typeparam name="THint">Grasshopper type hint class.</typeparam>
  /// <typeparam name="TParam">Grasshopper parameter class.</typeparam>
  /// <typeparam name="TType">Underlying type of the parameter.</typeparam>
  public abstract class GenericHintWrapper<THint, TParam, TType> : IParamValueConverter
    where THint : IGH_TypeHint, new()
    where TParam : IGH_Param, new()
  {
    readonly THint _hint;

    /// <inheritdoc />
    public ParamConverterIdentity Id { get; }

    /// <inheritdoc />
    public ImageSet Image { get; }

    /// <inheritdoc />
    public bool UseDefaultWhenNull { get; set; } = true;

    /// <summary>
    /// Creates a new instance of <see cref="GenericHintWrapper{THint,TParam,TType}" />.
    /// </summary>
    /// <param name="category">Display category in RhinoCode editor.</param>
    /// <param name="id">Override default GUID.</param>
    /// <param name="name">Override default name.</param>
    /// <param name="family">Override default component family.</param>
    /// <param name="icon">Override default icon (fallback to 'param_' + name).</param>
    public GenericHintWrapper(string category, Guid id = default, string name = default,
      string family = "rhino", string icon = default)
    {
      // The hint is created once per wrapper and supplies the default id and name, so it must
      // exist before those defaults are resolved.
      _hint = new THint();
      if (id == default)
      {
        id = _hint.HintID;
      }

      // Both a null and an empty name fall back to the hint's type name.
      if (string.IsNullOrEmpty(name))
      {
        name = _hint.TypeName;
      }

      // The family is prefixed to form the converter's namespace, so the default family yields
      // "teltera.gh1.rhino".
      Id = new ParamConverterIdentity(id, name, $"teltera.gh1.{family}");
      // A throwaway parameter instance is created only to read its icon and description; it is not
      // kept.
      var param = new TParam();

      Category = category;
      Image = ConverterUtils.GetParamImage(param, icon);
      Description = ConverterUtils.GetParamDescription(param);
      TargetType = new ParamType(typeof(TType));
    }

    public string Category { get; }

    public string Description { get; }

    public ParamType TargetType { get; }

    /// <inheritdoc />
    public bool Cast(object data, out object target)
    {
      // Conversion is delegated entirely to the wrapped hint, so success and the produced value
      // follow the hint's own rules.
      return _hint.Cast(data, out target);
    }
  }
}
