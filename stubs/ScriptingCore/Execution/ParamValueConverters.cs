// Stands in for the scripting runtime's parameter value converter bases: a converter to one target type, the plain cast converter and the collection converter.
using System;
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Execution
{
  public abstract class ParamValueConverter : IParamValueConverter
  {
    protected ParamValueConverter(ParamConverterIdentity id, ParamType targetType)
    {
      Id = id;
      TargetType = targetType;
      TypeName = targetType.Name;
    }

    public ParamConverterIdentity Id { get; }
    public ParamType TargetType { get; protected set; }
    public string TypeName { get; protected set; }
    public string Category { get; protected set; }
    public string Description { get; protected set; }
    public ImageSet Image { get; protected set; } = ImageSet.Empty;

    public abstract bool Cast(ConvertDirection direction, object data, out object target);
  }

  /// <summary>Passes a value of the target type (or null for a reference type) on, and changes convertible values to it.</summary>
  public abstract class ParamValueCastConverter : ParamValueConverter
  {
    protected ParamValueCastConverter(ParamConverterIdentity id, ParamType targetType) : base(id, targetType) { }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      var type = TargetType.Type;
      if (data is null ? !type.IsValueType : type.IsInstanceOfType(data))
      {
        target = data;
        return true;
      }
      if (data is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
      {
        try
        {
          target = Convert.ChangeType(data, type);
          return true;
        }
        catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { }
      }
      target = null;
      return false;
    }
  }

  /// <summary>A converter to a collection type whose items are of the element type.</summary>
  public abstract class ParamValueCollectionConverter : ParamValueConverter
  {
    protected ParamValueCollectionConverter(ParamConverterIdentity id, ParamType targetType, ParamType elementType) : base(id, targetType)
    {
      ElementType = elementType;
    }

    public ParamType ElementType { get; }
  }
}
