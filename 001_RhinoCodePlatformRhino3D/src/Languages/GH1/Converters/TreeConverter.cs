/*
 * Converts incoming Grasshopper structures into a DataTree<T>, where T is the element type chosen
 * at construction. Branches are rebuilt in path order. Each item goes through GooConverter.CastFor
 * and is then added as null, as the item converter's output, or as is when it already fits T; any
 * other item throws. Because T is only known at run time, each branch list is created and added to
 * the tree through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  /// <summary>
  /// Converts structures to "DataTree&lt;object&gt;"
  /// </summary>
  public sealed class TreeConverter : ParamValueCollectionConverter
  {
    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
      new Guid("177A0E74-11DD-421D-8214-BEA5E2757B22"),
      "Tree Converter", "teltera.converter.gh1"
    );

    public const string TYPENAME = "DataTree";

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
      return ParamType.GenericFrom(typeof(DataTree<>), type);
    }

    readonly IParamValueConverter _itemConverter;
    readonly bool _hasConverter;

    /// <summary>
    /// Needed for conversion
    /// </summary>
    readonly Type _itemsEnumType;

    /// <summary>
    /// Needed for conversion
    /// </summary>
    readonly Type _itemsType;

    /// <summary>
    ///  public void AddRange(IEnumerable&lt;T&gt; collection, GH_Path path);
    /// </summary>
    readonly MethodInfo _treeAddRange;

    /// <summary>
    /// The types and the AddRange method are resolved once here from the element type and reused on
    /// every Cast. For element type double, these are IEnumerable&lt;double&gt;, List&lt;double&gt;
    /// and DataTree&lt;double&gt;.AddRange(IEnumerable&lt;double&gt;, GH_Path).
    /// </summary>
    TreeConverter(ParamType targetType, ParamType elementType) : base(Identity, targetType, elementType)
    {
      _itemsEnumType = typeof(IEnumerable<>).MakeGenericType(ElementType.Type);
      _itemsType = typeof(List<>).MakeGenericType(ElementType.Type);
      _treeAddRange = TargetType.Type.GetMethod(nameof(DataTree<object>.AddRange), new Type[] { _itemsEnumType, typeof(GH_Path) });

      Category = "Data Structures";
    }

    public TreeConverter() : this(GetTargetType(ParamType.Any), ParamType.Any)
    {
      Description = "Converts given enumerable to a \"DataTree<object>\"";
    }

    public TreeConverter(ParamType targetType) : this(GetTargetType(targetType), targetType)
    {
      Description = $"Converts given enumerable to a \"DataTree<{targetType.Name}>\"";
    }

    public TreeConverter(IParamValueConverter itemConverter) : this(GetTargetType(itemConverter), itemConverter.TargetType)
    {
      _ = itemConverter ?? throw new ArgumentNullException(nameof(itemConverter));

      this._itemConverter = itemConverter;
      this._hasConverter = true;

      Description = $"Applies \"{itemConverter.Id.Name}\" converter to each item of given tree structure and creates a \"DataTree<{itemConverter.TypeName}>\"";
    }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      ParamConverterException.AssertIncoming(this, direction);

      if (data is IGH_Structure castStruct)
      {
        // The tree is created through reflection as the concrete DataTree<T>.
        var targetTree = (IGH_DataTree)Activator.CreateInstance(TargetType.Type);

        for (int i = 0; i < castStruct.PathCount; i ++)
        {
          var path = castStruct.get_Path(i);

          // Each path gets a new List<T>, which is filled and then handed to AddRange together
          // with that path.
          var targetEnumer = (IList)Activator.CreateInstance(_itemsType);

          try
          {
            foreach (IGH_Goo item in castStruct.get_Branch(path))
            {
              // Null entries in a branch are kept in position so that item indices still match the
              // source.
              if (item == null)
              {
                targetEnumer.Add(item);
                continue;
              }

              var inData = GooConverter.CastFor(_itemConverter, ConvertDirection.Incoming, item);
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

              if(ElementType.Type.IsAssignableFrom(inData.GetType()))
              {
                targetEnumer.Add(inData);
                continue;
              }

              throw new ParamConvertException($"GH_Structure<{ParamType.GetTypeRepr(inData.GetType(), shortRepr: true)}>", this);
            }
          }
          catch (ArgumentNullException)
          {
            // A null added to a List<T> of a value type throws ArgumentNullException, which is
            // reported here as GH_Structure<null>.
            throw new ParamConvertException($"GH_Structure<null>", this);
          }

          // AddRange is invoked with the branch list and its original path, so the source's path
          // structure is copied into the new tree.
          _treeAddRange.Invoke(targetTree, new object[] { targetEnumer, path });
        }

        target = targetTree;
        return true;
      }

      // Plain enumerables and other values are rejected; only IGH_Structure input is converted.
      throw new ParamConvertException(data.GetType(), this);
    }
  }
}
