/*
 * Prepares outgoing values for Grasshopper by walking nested containers and running a wrapped item
 * converter on each leaf. Cast first offers the wrapped converter as a Rhino list converter. If
 * that succeeds, the data is already converted, and the recursion only rebuilds containers without
 * converting leaves again. The private Cast dispatches on ConverterUtils.GetExpandKind. Structures
 * and data trees become new DataTree<object> instances on the same paths, dictionaries become
 * goo-keyed dictionaries, other enumerables become lists, and single items go through the wrapped
 * converter. The depth argument grows by one per level but is only passed along.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters
{
  public sealed class ExpandConverter : ParamValueConverter
  {
    /// <summary>
    /// The item converter applied to leaves; the constructor rejects null.
    /// </summary>
    readonly IParamValueConverter _converter;

    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(new Guid("b2d0b2d0-393b-4814-a84b-7e6cb71fefb4"), "Expand Converter", "teltera.gh1.grasshopper");


    public ExpandConverter(IParamValueConverter converter)
      : base(Identity, ParamType.Any)
    {
      if (converter is null)
        throw new ArgumentNullException(nameof(converter));
      _converter = converter;
    }


    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      ParamConverterException.AssertOutgoing(this, direction);

      // convert stays true unless the list conversion below succeeds. False means leaves are
      // returned as they are, since the list converter has already handled them.
      bool convert = true;

      if (ConverterUtils.TryConvertRhinoList(_converter as IRhinoListConverter, direction, data, out object convertedListData))
      {
        data = convertedListData;
        convert = false;
      }

      return Cast(data, 0, convert, out target);
    }

    bool Cast(object data, int depth, bool convert, out object target)
    {
      // Each container case falls through to returning the data unchanged when its helper fails.
      // This method therefore reports true on every path that does not throw.
      switch (ConverterUtils.GetExpandKind(data))
      {
        case ExpandKind.GH_Struct:
          if (TryMarshTree((IGH_Structure)data, depth + 1, convert, out IGH_DataTree structTree))
          {
            target = structTree;
            return true;
          }
          break;

        case ExpandKind.GH_DataTree:
          if (TryMarshTree((IGH_DataTree)data, depth + 1, convert, out IGH_DataTree tree))
          {
            target = tree;
            return true;
          }
          break;

        case ExpandKind.Dictionary:
          if (TryMarshDictionary((IDictionary)data, depth + 1, convert, out IDictionary<IGH_Goo, IGH_Goo> dict))
          {
            target = dict;
            return true;
          }
          break;

        case ExpandKind.Enumerable:
          if (TryMarshEnumerable((IEnumerable)data, depth + 1, convert, out IEnumerable<object> enumer))
          {
            target = enumer;
            return true;
          }
          break;

        // Unknown kinds are handled as items. With convert set, a failed conversion throws
        // ParamConvertException, naming the data's type or null, rather than returning false. With
        // convert off, the item is returned untouched.
        default:
        case ExpandKind.Item:
          if (convert)
          {
            if (_converter.Cast(ConvertDirection.Outgoing, data, out target))
              return true;
            throw new ParamConvertException(data?.GetType(), _converter);
          }
          break;
      }
      target = data;
      return true;
    }

    /// <summary>
    /// Items are cast recursively into a new List&lt;object&gt; in their original order. This
    /// helper always returns true, and an exception from a leaf conversion propagates out of it.
    /// </summary>
    bool TryMarshEnumerable(IEnumerable enumerable, int depth, bool convert, out IEnumerable<object> marshEnumer)
    {
      marshEnumer = null;
      List<object> objects = new List<object>();
      foreach (object item in enumerable)
      {
        if (Cast(item, depth + 1, convert, out object target))
          objects.Add(target);
        else
          objects.Add(item);
      }
      marshEnumer = objects;
      return true;
    }

    /// <summary>
    /// Keys and values are cast independently. An entry whose key is null after casting is dropped.
    /// Both parts are wrapped in GH_ObjectWrapper, and assignment through the indexer lets a key
    /// equal to an earlier one replace that entry instead of throwing.
    /// </summary>
    bool TryMarshDictionary(IDictionary dictionary, int depth, bool convert, out IDictionary<IGH_Goo, IGH_Goo> marshDict)
    {
      marshDict = null;
      Dictionary<IGH_Goo, IGH_Goo> dict = new Dictionary<IGH_Goo, IGH_Goo>();
      foreach (object key in dictionary.Keys)
      {
        object k = key;
        object v = dictionary[k];
        if (Cast(k, depth + 1, convert, out object keyTarget))
          k = keyTarget;
        if (k is null)
          continue;
        if (Cast(v, depth + 1, convert, out object valueTarget))
          v = valueTarget;
        dict[new GH_ObjectWrapper(k)] = new GH_ObjectWrapper(v);
      }
      marshDict = dict;
      return true;
    }

    bool TryMarshTree(IGH_Structure structure, int depth, bool convert, out IGH_DataTree marshTree)
    {
      marshTree = null;

      // Only GH_Structure<GH_Guid> or a subtype is rebuilt. Any other structure returns false, and
      // Cast then passes it through unchanged.
      if (typeof(GH_Structure<GH_Guid>).IsAssignableFrom(structure.GetType()))
      {
        DataTree<object> tree = new DataTree<object>();
        GH_Structure<GH_Guid> data = (GH_Structure<GH_Guid>)structure;
        for (int i = 0; i < data.PathCount; i++)
        {
          var path = data.Paths[i];
          // Each GH_Guid is cast as an item, so with convert set it is handed to the wrapped
          // converter; the branch keeps its original path.
          List<GH_Guid> guids = data.get_DataList(i);
          if (TryMarshEnumerable(guids, depth + 1, convert, out IEnumerable<object> enumerable))
            tree.AddRange(enumerable, path);
          else
            return false;
        }

        marshTree = tree;
        return true;
      }
      return false;
    }

    bool TryMarshTree(IGH_DataTree dataTree, int depth, bool convert, out IGH_DataTree marshTree)
    {
      marshTree = null;

      // Only DataTree<object> or a subtype is rebuilt. Trees of other element types return false
      // and pass through unchanged.
      if (typeof(DataTree<object>).IsAssignableFrom(dataTree.GetType()))
      {
        DataTree<object> tree = new DataTree<object>();
        DataTree<object> data = (DataTree<object>)dataTree;
        for (int i = 0; i < data.BranchCount; i++)
        {
          var path = data.Path(i);
          List<object> lists = data.Branch(i);
          if(TryMarshEnumerable(lists, depth + 1, convert, out IEnumerable<object> enumerable))
            tree.AddRange(enumerable, path);
          else
            return false;
        }

        marshTree = tree;
        return true;
      }
      return false;
    }
  }
}
