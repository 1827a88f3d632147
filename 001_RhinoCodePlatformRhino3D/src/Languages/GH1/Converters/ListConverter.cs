/*
 * Converts incoming enumerables to a List<T>, where T is the element type chosen at construction.
 * Each item is first passed through GooConverter.CastFor. It is then added as null, as the item
 * converter's output, or as is when it already fits T; otherwise the whole conversion throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  /// <summary>
  /// Converts enumerables to "List&lt;object&gt;"
  /// </summary>
  public sealed class ListConverter : ParamValueCollectionConverter
  {
    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
      new Guid("01DFCC3E-7F89-407F-999A-067228308489"),
      "List Converter", "teltera.converter.gh1"
    );

    public const string TYPENAME = "List";

    public static ParamType GetTargetType(IParamValueConverter converter)
    {
      return GetTargetType(converter.TargetType);
    }

    public static ParamType GetTargetType(ParamType paramType)
    {
      return GetTargetType(paramType.Type);
    }

    public static ParamType GetTargetType(Type type)
    {
      return ParamType.GenericFrom(typeof(List<>), type);
    }

    readonly IParamValueConverter _itemConverter;
    readonly bool _hasConverter;

    /// <summary>
    /// Every public constructor funnels through here with the List&lt;T&gt; target type and T
    /// itself as the element type.
    /// </summary>
    ListConverter(ParamType targetType, ParamType elementType) : base(Identity, targetType, elementType)
    {
      Category = "Data Structures";
    }

    public ListConverter() : this(GetTargetType(ParamType.Any), ParamType.Any)
    {
      Description = "Converts given enumerable to a \"List<object>\"";
    }

    public ListConverter(ParamType targetType) : this(GetTargetType(targetType), targetType)
    {
      Description = $"Converts given enumerable to a \"List<{targetType.Name}>\"";
    }

    public ListConverter(IParamValueConverter itemConverter) : this(GetTargetType(itemConverter.TargetType), itemConverter.TargetType)
    {
      if (itemConverter == null) throw new ArgumentNullException(nameof(itemConverter));

      this._itemConverter = itemConverter;
      this._hasConverter = true;

      Description = $"Applies \"{itemConverter.Id.Name}\" converter to each item of given enumerable and creates a \"List<{itemConverter.TypeName}>\"";
    }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      ParamConverterException.AssertIncoming(this, direction);

      // Strings are enumerable, but they are refused with false rather than split into characters.
      if (data is string)
      {
        target = null; return false;
      }

      if (data is System.Collections.IEnumerable castEnumer)
      {
        // Creates the concrete List<T> through reflection, since T is only known at run time.
        var targetEnumer = (IList)Activator.CreateInstance(TargetType.Type);

        try
        {
          foreach (var item in castEnumer)
          {
            var inData = item;
            inData = GooConverter.CastFor(_itemConverter, ConvertDirection.Incoming, inData);
            if (inData == null)
            {
              targetEnumer.Add(inData);
              continue;
            }
            else if (_hasConverter)
            {
              // The item converter is tried first. When it fails, the item is still accepted if
              // its own type is assignable to the element type.
              if (_itemConverter.Cast(direction, inData, out var output))
              {
                targetEnumer.Add(output);
                continue;
              }
            }

            if (ElementType.Type.IsAssignableFrom(inData.GetType()))
            {
              targetEnumer.Add(inData);
              continue;
            }

            throw new ParamConvertException($"List<{ParamType.GetTypeRepr(inData.GetType(), shortRepr: true)}>", this);
          }
        }
        catch (ArgumentNullException)
        {
          // List<T> throws ArgumentNullException when null is added through IList and T is a value
          // type. For example, a null item for a List<double> ends up here and is reported as
          // List<null>.
          throw new ParamConvertException($"List<null>", this);
        }

        target = targetEnumer;
        return true;
      }

      // Anything that is neither a string nor an enumerable is rejected with an exception naming
      // its type.
      throw new ParamConvertException(data.GetType(), this);
    }
  }
}
