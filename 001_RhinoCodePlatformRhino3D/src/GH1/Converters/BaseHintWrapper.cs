using System.Diagnostics.CodeAnalysis;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// Base implementation of a Grasshopper type hint.
/// </summary>
/// <typeparam name="THint">The GH type hint. Must have a parameterless ctor.</typeparam>
/// <typeparam name="TParam">The GH param. Must have a parameterless ctor.</typeparam>
/// <typeparam name="TType">The Rhino SDK type that Grasshopper type hint operates.</typeparam>
public abstract class BaseHintWrapper<THint, TParam, TType> : IParamValueConverter
  where THint : IGH_TypeHint, new()
  where TParam : IGH_Param, new()
{
  /// <summary>
  /// The GH (Grasshopper) hint instance.
  /// </summary>
  private readonly THint _hint;

  #region IParamValueConverter
  public ParamConverterIdentity Id { get; }

  public ImageSet Image { get; }

  public ParamType TargetType { get; }

  public bool UseDefaultWhenNull { get; set; }

  public string Category { get; }

  public string Description { get; }

  public string TypeName { get; protected set; }
  #endregion

  /// <summary>
  /// Initializes <see cref="BaseHintWrapper{THint, TParam, TType}"/>
  /// instance with annotations data.
  /// </summary>
  /// <param name="category">The editor visual category name.</param>
  /// <param name="id">The converter unique identifier.
  /// If wasn't passed then type hint Id is used.</param>
  /// <param name="name">The converter human readable name.</param>
  /// <param name="family">The attached plug-in identifier.
  /// By default is the Rhino's identifier.</param>
  /// <param name="icon">The converter visual representation. If null then
  /// grasshopper picture attached to <typeparamref name="TParam"/> instance is used.</param>
  public BaseHintWrapper(
    string? category,
    Guid id = default,
    string? name = null,
    string family = "rhino",
    string? icon = null)
  {
    // The hint must be created first because the default id and name come from it.
    _hint = new THint();

    if (id == default)
      id = _hint.HintID;

    if (string.IsNullOrEmpty(name))
      name = _hint.TypeName;

    // The family forms the category suffix, e.g. family "rhino" gives "teltera.gh1.rhino".
    Id = new ParamConverterIdentity(id, name, category: $"teltera.gh1.{family}");

    // A throwaway param instance supplies the icon and description text.
    var param = new TParam();

    Category = category!;
    Image = ConverterUtils.GetParamImage(param, icon);
    Description = ConverterUtils.GetParamDescription(param);

    TargetType = new ParamType(typeof(TType));
    TypeName = TargetType.Name;
  }

  /// <summary>
  /// Executes Grasshopper cast through <typeparamref name="THint"/> instance.
  /// </summary>
  /// <inheritdoc/>
  public virtual bool Cast(
    ConvertDirection direction,
    object? data,
    [NotNullWhen(true)] out object? target)
  {
    // support null propagation cast, when user writes an expression like
    // if var is not null and has sub outlets properties
    if (data is null && ConvertDirection.Outgoing == direction)
    {
      target = data;
      return true;
    }

    // The single hint instance is shared across all casts of this wrapper.
    var hint = _hint;

    return hint.Cast(data, out target);
  }
}
