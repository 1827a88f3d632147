/*
 * Marshals incoming script values into a legacy proxy document. Rhino geometry and points found at
 * the leaves of nested data are added to the proxy's object table and replaced by the Guid it
 * returns. Cast accepts only incoming data. It recurses through goo structures, DataTree<object>
 * trees, dictionaries and enumerables, rebuilding each container with the same shape and paths.
 * With an item converter, each leaf is converted first, and a failed conversion throws. Leaves
 * that are neither geometry nor a Point3d are kept as converted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters
{
  internal sealed class GuidMarshIn : ParamValueConverter
  {
    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(new Guid("7595b344-0721-43b3-9525-411a098e0ae9"), "Guid Input Marshaller", "teltera.gh1.grasshopper");

    /// <summary>
    /// Captured once at construction, so every marshalled object goes into this one table and the
    /// returned ids refer to it.
    /// </summary>
    private readonly RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy.ProxyDocument _proxy;
    private readonly RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy.ProxyObjectTable _proxyObjs;

    readonly IParamValueConverter _converter;
    readonly bool _hasConverter;

    /// <summary>
    /// Sets Guid as the target type; the public constructor then replaces it.
    /// </summary>
    private GuidMarshIn(RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy.ProxyDocument proxy)
      : base(Identity, new ParamType(typeof(Guid)))
    {
      if (proxy == null)
        throw new ArgumentNullException(nameof(proxy));
      _proxy = proxy;
      _proxyObjs = _proxy.Objects;
      Category = "Data Structures";
      Description = "Marshalls Rhino objects into guids";
    }

    /// <summary>
    /// The only public constructor. It replaces the Guid target type and type name with the item
    /// converter's, so the parameter reports that type even though leaves come out as Guids.
    /// </summary>
    public GuidMarshIn(RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy.ProxyDocument proxy, IParamValueConverter converter)
      : this(proxy)
    {
      if (converter is null)
        throw new ArgumentNullException(nameof(converter));
      _converter = converter;
      _hasConverter = true;
      TargetType = converter.TargetType;
      TypeName = converter.TypeName;
    }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      ParamConverterException.AssertIncoming(this, direction);
      return Cast(data, 0, out target);
    }

    bool Cast(object data, int depth, out object target)
    {
      // A container whose helper returns false falls through and is returned unchanged, still with
      // true.
      switch (ConverterUtils.GetExpandKind(data))
      {
        case ExpandKind.GH_Struct:
          if (TryMarshStructure((IGH_Structure)data, depth + 1, out IGH_DataTree structTree))
          {
            target = structTree;
            return true;
          }
          break;

        case ExpandKind.GH_DataTree:
          if (TryMarshTree((IGH_DataTree)data, depth + 1, out IGH_DataTree tree))
          {
            target = tree;
            return true;
          }
          break;

        case ExpandKind.Dictionary:
          if (TryMarshDictionary((IDictionary)data, depth + 1, out IDictionary<object, object> dict))
          {
            target = dict;
            return true;
          }
          break;

        case ExpandKind.Enumerable:
          if (TryMarshEnumerable((IEnumerable)data, depth + 1, out IEnumerable<object> enumer))
          {
            target = enumer;
            return true;
          }
          break;

        // Leaves are converted first when a converter is present, and a failure throws
        // ParamConvertException. They are then marshalled. A leaf that is not geometry or a point
        // is returned as converted, not as a Guid.
        default:
        case ExpandKind.Item:
          if (_hasConverter)
          { 
            if (_converter.Cast(ConvertDirection.Incoming, data, out object conv))
              data = conv;
            else
              throw new ParamConvertException(data?.GetType(), _converter);
          }
          if (TryMarshToGuid(data, out Guid result))
          {
            target = result;
            return true;
          }
          break;
      }
      target = data;
      return true;
    }

    bool TryMarshEnumerable(IEnumerable enumerable, int depth, out IEnumerable<object> marshEnumer)
    {
      marshEnumer = null;
      List<object> objects = new List<object>();
      foreach (object item in enumerable)
      {
        if (Cast(item, depth + 1, out object target))
          objects.Add(target);
        else
          objects.Add(item);
      }
      marshEnumer = objects;
      return true;
    }

    /// <summary>
    /// Keys and values are marshalled independently and stored unwrapped. A key that is null after
    /// marshalling skips its entry, and a later equal key overwrites an earlier one.
    /// </summary>
    bool TryMarshDictionary(IDictionary dictionary, int depth, out IDictionary<object, object> marshDict)
    {
      marshDict = null;
      Dictionary<object, object> dict = new Dictionary<object, object>();
      foreach (object key in dictionary.Keys)
      {
        object k = key;
        object v = dictionary[k];
        if (Cast(k, depth + 1, out object keyTarget))
          k = keyTarget;
        if (k is null)
          continue;
        if (Cast(v, depth + 1, out object valueTarget))
          v = valueTarget;
        dict[k] = v;
      }
      marshDict = dict;
      return true;
    }

    bool TryMarshStructure(IGH_Structure structure, int depth, out IGH_DataTree tree)
    {
      tree = default;
      // Only GH_Structure<IGH_Goo> or a subtype is rebuilt. Each goo item becomes a leaf, so the
      // item converter receives it still wrapped as goo.
      if (typeof(GH_Structure<IGH_Goo>).IsAssignableFrom(structure.GetType()))
      {
        DataTree<object> marshTree = new DataTree<object>();
        GH_Structure<IGH_Goo> data = (GH_Structure<IGH_Goo>)structure;
        for (int i = 0; i < data.PathCount; i++)
        {
          var path = data.Paths[i];
          List<IGH_Goo> goos = data.get_DataList(i);

          if (TryMarshEnumerable(goos, depth + 1, out IEnumerable<object> enumerable))
          {
            foreach (object guid in enumerable)
              marshTree.Add(guid, path);
          }
          else
            return false;
        }

        tree = marshTree;
        return true;
      }
      return false;
    }

    bool TryMarshTree(IGH_DataTree dataTree, int depth, out IGH_DataTree tree)
    {
      tree = default;
      // Only DataTree<object> or a subtype is rebuilt; other trees return false and pass through
      // unchanged.
      if (typeof(DataTree<object>).IsAssignableFrom(dataTree.GetType()))
      {
        DataTree<object> marshTree = new DataTree<object>();
        DataTree<object> data = (DataTree<object>)dataTree;
        for (int i = 0; i < data.BranchCount; i++)
        {
          var path = data.Path(i);
          List<object> lists = data.Branch(i);

          if (TryMarshEnumerable(lists, depth + 1, out IEnumerable<object> enumerable))
            marshTree.AddRange(enumerable, path);
          else
            return false;
        }

        tree = marshTree;
        return true;
      }
      return false;
    }

    bool TryMarshToGuid(object input, out Guid id)
    {
      id = default;
      // The dynamic cast makes the __InternalAdd overload be chosen at run time from the concrete
      // geometry type.
      if (input is GeometryBase)
      {
        id = _proxyObjs.__InternalAdd((dynamic)input);
        return true;
      }
      // Point3d is a struct rather than GeometryBase, so it needs its own branch through AddPoint.
      if (input is Point3d)
      {
        Point3d input2 = (Point3d)input;
        id = _proxyObjs.AddPoint(input2);
        return true;
      }
      // Returning false makes Cast keep the value instead of a Guid.
      return false;
    }
  }
}
