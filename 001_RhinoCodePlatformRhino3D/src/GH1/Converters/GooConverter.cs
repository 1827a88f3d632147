/*
 * Unwraps incoming Grasshopper goo into its script value and otherwise passes data through. When
 * built around an item converter, the unwrapped value is then handed to that converter, and its
 * result decides success.
 */
using System;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters
{
  public sealed class GooConverter : ParamValueConverter
  {
    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(new Guid("6A184B65-BAA3-42d1-A548-3915B401DE53"), "No Type Hint", "teltera.gh1.rhino");

    readonly IParamValueConverter _converter;
    readonly bool _hasConverter;

    public static object Cast(ConvertDirection direction, object data)
    {
      // Only incoming goo is unwrapped; outgoing data and non-goo data are returned exactly as
      // given.
      if (ConvertDirection.Incoming == direction)
        if (data is IGH_Goo goo)
          return goo.ScriptVariable();
      return data;
    }

    /// <summary>
    /// Goo the item converter takes as it is stays goo; anything else is unwrapped as Cast does.
    /// </summary>
    public static object CastFor(IParamValueConverter converter, ConvertDirection direction, object data) =>
      converter?.TargetType?.Type is Type type && data is IGH_Goo && type.IsInstanceOfType(data) && type != typeof(object) ? data : Cast(direction, data);

    /// <summary>
    /// With no item converter, the instance Cast always returns true.
    /// </summary>
    public GooConverter()
      : base(Identity, ParamType.Any)
    {
      Category = "Grasshopper";
      Description = "No conversion";
      TypeName = Id.Name;
    }

    /// <summary>
    /// itemConverter.TargetType is read in the base call, so a null itemConverter throws
    /// NullReferenceException before the body runs.
    /// </summary>
    public GooConverter(IParamValueConverter itemConverter)
      : base(Identity, itemConverter.TargetType)
    {
      _converter = itemConverter;
      _hasConverter = true;
    }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      target = Cast(direction, data);
      // target first holds the unwrapped value and is then overwritten by the item converter's
      // output.
      return !_hasConverter || _converter.Cast(direction, target, out target);
    }
  }
}
