using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// A <see cref="ParamValueCollectionConverter"/> for <see cref="DataTree{T}"/>.
/// </summary>
public sealed class TreeConverter : ParamValueCollectionConverter
{
  /// <summary>
  /// The type name.
  /// </summary>
  public const string TYPENAME = "DataTree";

  /// <summary>
  /// Indentifier for <see cref="TreeConverter"/>.
  /// </summary>
  public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
    new Guid("177A0E74-11DD-421D-8214-BEA5E2757B22"),
    name: "Tree Converter",
    category: "teltera.gh1.grasshopper");

  /// <summary>
  /// Gets the target type of the converter.
  /// </summary>
  /// <param name="converter">The converter instance that translate all
  /// items of each tree.</param>
  /// <returns>DataTree{converter.TargetType}</returns>
  public static ParamType GetTargetType(IParamValueConverter converter) =>
    GetTargetType(converter.TargetType);

  /// <summary>
  /// Gets the target type of the converter.
  /// </summary>
  /// <param name="paramType">The type that the converter produces</param>
  /// <returns>DataTree{paramType}</returns>
  public static ParamType GetTargetType(ParamType paramType) =>
    GetTargetType(paramType.Type);

  /// <summary>
  /// Gets the target type of the converter.
  /// </summary>
  /// <param name="type">The type that the converter produces</param>
  /// <returns>DataTree{type}</returns>
  public static ParamType GetTargetType(Type type) =>
    ParamType.GenericFrom(typeof(DataTree<>), type);

  /// <summary>
  /// Regular <see cref="TreeConverter"/> constructor.
  /// </summary>
  private TreeConverter(
    ParamType targetType,
    ParamType elementType)
    : base(Identity, targetType, elementType)
  {
    // The AddRange lookup needs an exact IEnumerable of the element type plus a GH_Path, so
    // reflection is used with both types fixed here.
    _itemsEnumType =
      typeof(IEnumerable<>).MakeGenericType(ElementType.Type);
    _itemsType =
      typeof(List<>).MakeGenericType(ElementType.Type);
    _treeAddRange =
      TargetType.Type.GetMethod("AddRange", new[] { _itemsEnumType, typeof(GH_Path) });

    base.Category = "Data Structures";
  }

  /// <summary>
  /// <see cref="TreeConverter"/> default constructor.
  /// Creates a tree of <typeparamref name="object"/>.
  /// </summary>
  public TreeConverter()
    : this(GetTargetType(ParamType.Any), ParamType.Any)
  {
    base.Description = "Converts given enumerable to a \"DataTree<object>\"";
  }

  /// <summary>
  /// <see cref="TreeConverter"/> constructor accepting an item converter.
  /// Creates a tree of type <paramref name="itemConverter"/> produces.
  /// </summary>
  /// <param name="itemConverter">The converter instance that translate all
  /// items of each list.</param>
  public TreeConverter(IParamValueConverter itemConverter)
    : this(GetTargetType(itemConverter), itemConverter.TargetType)
  {
    // Unreachable for null, since GetTargetType in the chained constructor already dereferenced
    // itemConverter.
    if (itemConverter is null)
      throw new ArgumentNullException(nameof(itemConverter));

    _itemConverter = itemConverter;
    _hasConverter = true;
    Description =
      $"Applies \"{itemConverter.Id.Name}\" " +
      $"converter to each item of given tree structure and " +
      $"creates a \"DataTree<{itemConverter.TypeName}>\"";
  }

  /// <summary>
  /// The <see cref="IParamValueConverter"/> instance.
  /// </summary>
  private readonly IParamValueConverter? _itemConverter;

  /// <summary>
  /// Whether the converter has a converter or not.
  /// </summary>
  private readonly bool _hasConverter;

  /// <summary>
  /// The enumerable type of this converter items,
  /// used to set as many enumerable as branch has.
  /// </summary>
  private readonly Type _itemsEnumType;

  /// <summary>
  /// The type of a collections of the underlaying item type.
  /// Used as branch item constainer delegate.
  /// </summary>
  private readonly Type _itemsType;

  /// <summary>
  /// Acumulates all branch items into a new branch of the final tree.
  /// </summary>
  private readonly MethodInfo? _treeAddRange;

  /// <inheritdoc/>
  public override bool Cast(
    ConvertDirection direction,
    object? data,
    [NotNullWhen(true)] out object? target)
  {
    // Only the incoming direction is accepted; anything else throws here.
    ParamConverterException.AssertIncoming(this, direction);

    // Only a GH_Structure of IGH_Goo is accepted; any other input, including null, throws below.
    if (data is GH_Structure<IGH_Goo> rawTree)
    {
      var result = (IGH_DataTree)Activator.CreateInstance(TargetType.Type)!;

      // for each branch
      for (int i = 0; i < rawTree.PathCount; i++)
      {
        GH_Path path = rawTree.get_Path(i);
        // A fresh branch list per path, typed to the element type so AddRange accepts it.
        var itemsColl = (IList)Activator.CreateInstance(_itemsType)!;

        try
        {
          foreach (IGH_Goo? item in rawTree.Branches[i])
          {
            // preserve null items order!
            if (item is null)
            {
              itemsColl.Add(item);
              continue;
            }

            // Goo that unwraps to null is kept as null, preserving item positions in the branch.
            object? itemData = GooConverter.Cast(ConvertDirection.Incoming, item);
            if (itemData is null)
            {
              itemsColl.Add(itemData);
              continue;
            }

            // Item converter first, then a plain type match, otherwise the whole tree fails.
            if (_hasConverter && _itemConverter!.Cast(direction, itemData, out object? converted))
              itemsColl.Add(converted);

            else
            if (ElementType.Type.IsAssignableFrom(itemData.GetType()))
              itemsColl.Add(itemData);

            // match or fail
            else
              throw new ParamConvertException(
                $"GH_Structure<{ParamType.GetTypeRepr(itemData.GetType())}>",
                this);
          }
        }
        catch (ArgumentNullException)
        {
          throw new ParamConvertException(
            $"GH_Structure<null>",
            this);
        }

        // Branches are appended with their original paths, so an empty branch still adds its path.
        _treeAddRange!.Invoke(result, new object[] { itemsColl, path });
      }

      target = result;
      return true;
    }

    throw new ParamConvertException(data.GetType(), this);
  }
}
