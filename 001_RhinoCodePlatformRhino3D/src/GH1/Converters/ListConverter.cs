using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// A <see cref="ParamValueCollectionConverter"/> for <see cref="List{T}"/>.
/// </summary>
public sealed class ListConverter : ParamValueCollectionConverter
{
  /// <summary>
  /// The type name.
  /// </summary>
  public const string TYPENAME = "List";

  /// <summary>
  /// Indentifier for <see cref="ListConverter"/>.
  /// </summary>
  public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
    new Guid("01dfcc3e-7f89-407f-999a-067228308489"),
    name: "List Converter",
    category: "teltera.gh1.grasshopper");

  /// <summary>
  /// Gets the target type of the converter.
  /// </summary>
  /// <param name="converter">The converter instance that translate all
  /// items of each list.</param>
  /// <returns>List{converter.TargetType}</returns>
  public static ParamType GetTargetType(IParamValueConverter converter) =>
    GetTargetType(converter.TargetType);

  /// <summary>
  /// Gets the target type of the converter.
  /// </summary>
  /// <param name="paramType">The type that the converter produces</param>
  /// <returns>List{paramType}</returns>
  public static ParamType GetTargetType(ParamType paramType) =>
    GetTargetType(paramType.Type);

  /// <summary>
  /// Gets the target type of the converter.
  /// </summary>
  /// <param name="type">The type that the converter produces</param>
  /// <returns>List{type}</returns>
  public static ParamType GetTargetType(Type type) =>
    ParamType.GenericFrom(typeof(List<>), type);

  /// <summary>
  /// Regular <see cref="ListConverter"/> constructor.
  /// </summary>
  private ListConverter(
    ParamType targetType,
    ParamType elementType)
    : base(Identity, targetType, elementType)
  {
    base.Category = "Data Structures";
  }

  /// <summary>
  /// <see cref="ListConverter"/> default constructor.
  /// Creates a list of <typeparamref name="object"/>.
  /// </summary>
  public ListConverter()
    : this(GetTargetType(ParamType.Any), ParamType.Any)
  {
    base.Description = "Converts given enumerable to a \"List<object>\"";
  }

  /// <summary>
  /// <see cref="ListConverter"/> constructor accepting an item converter.
  /// Creates a list of type <paramref name="itemConverter"/> produces.
  /// </summary>
  /// <param name="itemConverter">The converter instance that translate all
  /// items of each list.</param>
  public ListConverter(IParamValueConverter itemConverter)
    : this(GetTargetType(itemConverter.TargetType), itemConverter.TargetType)
  {
    // Unreachable for null, since the chained constructor already read the TargetType of
    // itemConverter.
    if (itemConverter is null)
      throw new ArgumentNullException(nameof(itemConverter));

    _itemConverter = itemConverter;
    _hasConverter = true;
    Description =
      $"Applies \"{itemConverter.Id.Name}\" " +
      $"converter to each item of given enumerable and " +
      $"creates a \"List<{itemConverter.TypeName}>\"";
  }

  /// <summary>
  /// The <see cref="IParamValueConverter"/> instance.
  /// </summary>
  private readonly IParamValueConverter? _itemConverter;

  /// <summary>
  /// Whether the converter has a converter or not.
  /// </summary>
  private readonly bool _hasConverter;

  /// <inheritdoc/>
  public override bool Cast(
    ConvertDirection direction,
    object? data,
    [NotNullWhen(true)] out object? target)
  {
    // Only the incoming direction is accepted; anything else throws here.
    ParamConverterException.AssertIncoming(this, direction);

    // A string is enumerable as characters, so it is refused rather than split into a list of
    // chars.
    if (data is string)
    {
      target = null;
      return false;
    }

    if (data is IEnumerable ptr)
    {
      // The list is created from the target type, e.g. List of Curve when the item converter
      // targets Curve.
      var list = (IList)Activator.CreateInstance(TargetType.Type)!;

      try
      {
        foreach (var item in ptr)
        {
          var itemData = item;
          // Goo wrappers are unwrapped first; null items stay in the list so positions match the
          // input.
          itemData = GooConverter.Cast(ConvertDirection.Incoming, itemData);
          if (itemData is null)
          {
            list.Add(itemData);
            continue;
          }

          // The item converter is tried first, then a plain type match; an item that satisfies
          // neither throws with the item type in the message.
          if(_hasConverter && _itemConverter!.Cast(direction, itemData, out object? result))
            list.Add(result);
          
          else
          if (ElementType.Type.IsAssignableFrom(itemData.GetType()))
            list.Add(itemData);

          else
            throw new ParamConvertException(
              $"List<{ParamType.GetTypeRepr(itemData.GetType())}>", this);
        }
      }
      catch (ArgumentNullException)
      {
        // Reported as a null list conversion, on the assumption that the exception comes from a
        // null item.
        throw new ParamConvertException("List<null>", this);
      }

      target = list;
      return true;
    }

    // Non-enumerable input always throws; a null input fails on the GetType call before the
    // intended message.
    throw new ParamConvertException(data.GetType(), this);
  }
}
