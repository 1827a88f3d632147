/*
 * Turns outgoing script results into values where guids are replaced by geometry from a proxy
 * document's object table, with an optional wrapped converter applied to each leaf. The public
 * Cast first lets a wrapped list converter take the whole value, then the recursive Cast walks it.
 * Dictionaries, enumerables and guid data trees are rebuilt item by item, a proxy document is
 * turned into its geometry array, and leaves are marshalled. Depth is carried along so that only a
 * top-level Python tuple is expanded.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using Grasshopper;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  internal sealed class GuidMarshOut : ParamValueConverter
  {
    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
      new Guid("439032F0-578A-4715-B44B-A1A36A4580F0"),
      "Guid Output Marshaller", "teltera.converter.gh1"
    );

    readonly Legacy.ProxyDocument _proxy;
    readonly Legacy.ProxyObjectTable _proxyObjs;
    readonly IParamValueConverter _converter;
    /// <summary>
    /// True only when the second constructor supplied a wrapped converter; it guards every call on
    /// _converter.
    /// </summary>
    readonly bool _hasConverter;

    public GuidMarshOut(Legacy.ProxyDocument proxy) : base(Identity, new ParamType(typeof(Rhino.DocObjects.RhinoObject)))
    {
      if (proxy == null) throw new ArgumentNullException(nameof(proxy));

      this._proxy = proxy;
      this._proxyObjs = this._proxy.Objects;

      Category = "Data Structures";
      Description = "Marshalls guids into Rhino objects";
    }

    public GuidMarshOut(Legacy.ProxyDocument proxy, IParamValueConverter converter) : this(proxy)
    {
      if (converter == null) throw new ArgumentNullException(nameof(converter));

      this._converter = converter;
      this._hasConverter = true;

      // Reports the wrapped converter's type and name instead of RhinoObject, since its output is
      // what reaches the parameter.
      TargetType = converter.TargetType;
      TypeName = converter.TypeName;
    }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      ParamConverterException.AssertOutgoing(this, direction);

      var canMarshal = true;

      // When the wrapped converter is a list converter that accepts the whole value, its result is
      // walked with per-leaf conversion turned off, so leaves are not passed through the wrapped
      // converter a second time; guids are still marshalled.
      if (ConverterUtils.TryConvertRhinoList(_converter as IRhinoListConverter, direction, data, out var converted))
      {
        data = converted;
        canMarshal = false;
      }

      // Depth 0 marks the top level, where a Python tuple is expanded as an enumerable.
      return Cast(Instances.ActiveRhinoDoc, data, 0, canMarshal, out target);
    }

    /// <summary>
    /// Returns true on every path that does not throw, and values it cannot handle come back
    /// unchanged. Each nesting level adds two to depth, because the caller passes depth + 1 and the
    /// helpers add one more; only whether depth is zero is checked.
    /// </summary>
    bool Cast(RhinoDoc doc, object data, int depth, bool convert, out object target)
    {
      var kind = ConverterUtils.GetExpandKind(data, depth);
      switch (kind)
      {
        case ExpandKind.GH_Struct:
          if (TryMarshTree(doc, (IGH_Structure) data, depth + 1, convert, out var ghStruct))
          {
            target = ghStruct;
            return true;
          }
          break;

        case ExpandKind.GH_DataTree:
          if (TryMarshTree(doc, (IGH_DataTree) data, depth + 1, convert, out var ghTree))
          {
            target = ghTree;
            return true;
          }
          break;

        case ExpandKind.Dictionary:
          if (TryMarshDictionary(doc, (System.Collections.IDictionary) data, depth + 1, convert, out var dict))
          {
            target = dict;
            return true;
          }
          break;

        case ExpandKind.Enumerable:
          if (TryMarshEnumerable(doc, (System.Collections.IEnumerable) data, depth + 1, convert, out var enumer))
          {
            target = enumer;
            return true;
          }
          break;

        default:
          // A proxy document is replaced by an array of its geometries, and its object table is
          // cleared after they are taken; the array is then walked as an enumerable.
          if (data is Legacy.ProxyDocument proxy)
          {
            var geoms = proxy.Objects.Geometries.OfType<GeometryBase>().ToArray();
            proxy.Objects.Clear();
            return Cast(doc, geoms, depth + 1, convert, out target);
          }
          // A Guid, GH_Guid or parsable guid string becomes the found geometry; when the lookup
          // finds nothing, or the string does not parse, the value stays as it is.
          if (data is Guid gguid)
          {
            if (TryMarshFromGuid(doc, gguid, out var result)) { data = result; }
          }
          else
          if (data is GH_Guid ghId)
          {
            if (TryMarshFromGuid(doc, ghId.Value, out var result)) { data = result; }
          }
          else
          if (data is string str)
          {
            if (Guid.TryParse(str, out var result0) && TryMarshFromGuid(doc, result0, out var result1)) { data = result1; }
          }

          // A wrapped converter's failure on a leaf throws rather than returning false, so one bad
          // item stops the whole conversion.
          if (convert && _hasConverter)
          {
            if (_converter.Cast(ConvertDirection.Outgoing, data, out target)) { return true; }
            throw new ParamConvertException(data?.GetType(), _converter);
          }

          break;
      }

      target = data;
      return true;
    }

    private bool TryMarshEnumerable(RhinoDoc doc, System.Collections.IEnumerable enumerable, int depth, bool convert, out IEnumerable<object> marshEnumer)
    {
      marshEnumer = null;

      var result = new List<object>();

      foreach (var item in enumerable)
      {
        if (Cast(doc, item, depth + 1, convert, out var converted))
        {
          result.Add(converted);
        }
        else result.Add(item);
      }

      marshEnumer = result;

      return true;
    }

    /// <summary>
    /// Keys and values are both walked. A key that converts to null is dropped, and two keys that
    /// convert to the same value keep the later pair's value.
    /// </summary>
    private bool TryMarshDictionary(RhinoDoc doc, System.Collections.IDictionary dictionary, int depth, bool convert, out IDictionary<object, object> marshDict)
    {
      marshDict = null;

      var result = new Dictionary<object, object>();

      foreach (var key in dictionary.Keys)
      {
        var kOut = key;
        var vOut = dictionary[key];

        if (Cast(doc, key, depth + 1, convert, out var convertedKey))
        {
          kOut = convertedKey;
        }

        if (kOut == null)
        {
          continue;
        }

        if (Cast(doc, vOut, depth + 1, convert, out var convetedValue))
        {
          vOut = convetedValue;
        }

        result[kOut] = vOut;
      }

      marshDict = result;

      return true;
    }

    /// <summary>
    /// Only GH_Structure&lt;GH_Guid&gt; or a subclass is rebuilt, branch by branch with its paths
    /// kept; any other structure returns false and is passed on unchanged.
    /// </summary>
    bool TryMarshTree(RhinoDoc doc, IGH_Structure structure, int depth, bool convert, out IGH_DataTree marshTree)
    {
      marshTree = null;

      if (typeof(GH_Structure<GH_Guid>).IsAssignableFrom(structure.GetType()))
      {
        var tree = new DataTree<object>();
        var gstructure = (GH_Structure<GH_Guid>) structure;

        for (int i = 0; i < gstructure.PathCount; i++)
        {
          var path = gstructure.get_Path(i);
          var list = gstructure.get_DataList(i);
          if (TryMarshEnumerable(doc, list, depth + 1, convert, out var enumer))
          {
            tree.AddRange(enumer, path);
          }
          else
          {
            return false;
          }
        }

        marshTree = tree;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Only DataTree&lt;object&gt; or a subclass is rebuilt; typed trees return false and pass
    /// through unchanged.
    /// </summary>
    bool TryMarshTree(RhinoDoc doc, IGH_DataTree dataTree, int depth, bool convert, out IGH_DataTree marshTree)
    {
      marshTree = null;

      if (typeof(DataTree<object>).IsAssignableFrom(dataTree.GetType()))
      {
        var tree = new DataTree<object>();
        var gDataTree = (DataTree<object>) dataTree;

        for (int i = 0; i < gDataTree.BranchCount; i ++)
        {
          var path = gDataTree.Path(i);
          var list = gDataTree.Branch(i);
          if (TryMarshEnumerable(doc, list, depth + 1, convert, out var enumer))
          {
            tree.AddRange(enumer, path);
          }
          else
          {
            return false;
          }
        }

        marshTree = tree;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Looks the id up in the object table captured at construction, not in the doc argument; a
    /// null GhGeometry counts as not found.
    /// </summary>
    bool TryMarshFromGuid(RhinoDoc doc, Guid id, out object output)
    {
      output = null;

      var info = _proxyObjs.Find(id);
      output = info.GhGeometry;

      return output != null;
    }
  }
}
