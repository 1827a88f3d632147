/*
 * Prepares script outputs by replacing Guids that name objects in a proxy document with those
 * objects' Grasshopper geometry. Cast first lets an optional Rhino list converter reshape the
 * whole value. It then walks the value recursively: structures, data trees, dictionaries and
 * enumerables are rebuilt with each element marshalled, and single items are looked up by Guid.
 * When an item converter is set and the list converter did not run, each item is also passed
 * through that converter. The proxy and its object table are captured at construction and shared
 * by every call.
 */
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq.Expressions;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using Rhino.DocObjects;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Collections;

using RhinoCodePlatform.Rhino3D.GH1.Legacy;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// Guid Marshaller for output.
/// </summary>
internal sealed class GuidMarshOut : ParamValueConverter
{
  #region Properties
  /// <summary>
  /// Indentifier for <see cref="GuidMarshOut"/>.
  /// </summary>
  public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
    new Guid("439032f0-578a-4715-b44b-a1a36a4580f0"),
    name: "Guid Output Marshaller",
    category: "teltera.gh1.grasshopper");

  /// <summary>
  /// <see cref="GuidMarshOut"/> default constructor. Any item could be converted.
  /// </summary>
  /// <param name="proxy">The proxy document.</param>
  public GuidMarshOut(ProxyDocument proxy)
    : base(Identity, new ParamType(typeof(RhinoObject)))
  {
    // A proxy is required because every Guid lookup goes through its object table.
    if (proxy is null)
      throw new ArgumentNullException(nameof(proxy));

    this._proxy = proxy;
    // Cached once so each Guid lookup reuses the same table.
    this._proxyObjs = _proxy.Objects;

    this.Category = "Data Structures";
    this.Description = "Marshalls guids into Rhino objects";
  }

  /// <summary>
  /// <see cref="GuidMarshOut"/> advanced constructor. Any item could be converted.
  /// </summary>
  /// <param name="proxy">The proxy document.</param>
  /// <param name="converter">The Rhino converter, e.g <see cref="IRhinoListConverter"/>.</param>
  public GuidMarshOut(ProxyDocument proxy, IParamValueConverter converter)
    : this(proxy)
  {
    // With a converter, the reported target type and type name become the converter's instead of
    // RhinoObject.
    if (converter is null)
      throw new ArgumentNullException(nameof(converter));

    this._converter = converter;
    this._hasConverter = true;

    TargetType = converter.TargetType;
    TypeName = converter.TypeName;
  }
  #endregion

  #region Methods
  public override bool Cast(
    ConvertDirection direction,
    object? data,
    [NotNullWhen(true)] out object? target)
  {
    // Only outgoing data is accepted; an incoming direction fails this assertion.
    ParamConverterException.AssertOutgoing(this, direction);

    var tryMarsh = true;
    // If a Rhino list converter accepts the data, its result replaces the data and tryMarsh
    // becomes false. The recursive pass then still resolves Guids but does not apply the converter
    // to each item again.
    if (ConverterUtils.TryConvertRhinoList(_converter as IRhinoListConverter, direction, data, out object? converted))
    {
      data = converted;
      tryMarsh = false;
    }

    return Cast(Instances.ActiveRhinoDoc, data, 0, tryMarsh, out target);
  }

  private bool Cast(
    Rhino.RhinoDoc doc,
    object? data,
    int depth,
    bool convert,
    [NotNullWhen(true)] out object? target)
  {
    // Recursion starts at depth 0, where an IronPython tuple is enumerated; deeper tuples,
    // strings, polylines, point clouds and particle systems stay single items.
    var candidate = ConverterUtils.GetExpandKind(data, depth);
    switch (candidate)
    {
      case ExpandKind.GH_Struct:
        // Only GH_Structure<GH_Guid> is rebuilt; any other structure makes TryMarshTree return
        // false, and the break returns it unchanged.
        if (TryMarshTree(doc, (IGH_Structure)data!, depth + 1, convert, out var marshGhStructOut))
        {
          target = marshGhStructOut;
          return true;
        }

        break;
      case ExpandKind.GH_DataTree:
        // Likewise only DataTree<object> is rebuilt; other data trees pass through unchanged.
        if (TryMarshTree(doc, (IGH_DataTree)data!, depth + 1, convert, out var marshDataTreeOut))
        {
          target = marshDataTreeOut;
          return true;
        }

        break;
      case ExpandKind.Dictionary:
        if (TryMarshDictionary(doc, (IDictionary)data!, depth + 1, convert, out var marshDictOut))
        {
          target = marshDictOut;
          return true;
        }

        break;
      case ExpandKind.Enumerable:
        if (TryMarshEnumerable(doc, (IEnumerable)data!, depth + 1, convert, out var marshEnumerOut))
        {
          target = marshEnumerOut;
          return true;
        }

        break;
      case ExpandKind.Item:
      default:
        // A proxy document is expanded into its GeometryBase objects, then cast again as an
        // enumerable. The array is built before Clear empties the proxy's table.
        if (data is ProxyDocument proxyDoc)
        {
          var geoms = proxyDoc.Objects.Geometries.OfType<GeometryBase>().ToArray();

          proxyDoc.Objects.Clear();

          return Cast(doc, geoms, depth + 1, convert, out target);
        }

        Guid rawGuid;
        object? nextGluid;
        // Guids, GH_Guid goo and strings that parse as Guids become the matching object's
        // geometry; if none is found, the value stays as given, e.g. "abc" remains a string.
        if (data is Guid guid)
        {
          if (TryMarshFromGuid(doc, guid, out nextGluid))
            data = nextGluid;
        }
        else
        if (data is GH_Guid gooGuid)
        {
          if (TryMarshFromGuid(doc, gooGuid.Value, out nextGluid))
            data = nextGluid;
        }
        else
        if (data is string str &&
            Guid.TryParse(str, out rawGuid) &&
            TryMarshFromGuid(doc, rawGuid, out nextGluid))
          data = nextGluid;

        // A failed item cast throws rather than falling back to the raw value.
        if (convert && _hasConverter)
        {
          if (_converter!.Cast(ConvertDirection.Outgoing, data, out target))
            return true;

          throw new ParamConvertException(data?.GetType(), _converter);
        }

        break;
    }

    // Unconverted values are returned as they are, so this method returns true or throws, never
    // false.
    target = data;
    return true;
  }

  private bool TryMarshEnumerable(
    Rhino.RhinoDoc doc,
    IEnumerable enumerable,
    int depth,
    bool convert,
    out IEnumerable<object?>? marshEnumer)
  {
    marshEnumer = null;
    var list = new List<object?>();

    // Each element is cast one level deeper and kept in order in a List<object?>, so arrays also
    // come out as lists.
    foreach (var item in enumerable)
    {
      if (Cast(doc, item, depth + 1, convert, out object? marshItem))
        list.Add(marshItem);
      else
        list.Add(item);
    }

    marshEnumer = list;

    return true;
  }

  private bool TryMarshDictionary(
    Rhino.RhinoDoc doc,
    IDictionary dictionary,
    int depth,
    bool convert,
    out IDictionary<IGH_Goo, IGH_Goo>? marshDict)
  {
    marshDict = null;
    var inst = new Dictionary<IGH_Goo, IGH_Goo>();

    // Keys and values are cast separately. A key that is null after casting is dropped, and both
    // sides are wrapped in GH_ObjectWrapper.
    foreach (var k in dictionary.Keys)
    {
      var inputK = k;
      var inputV = dictionary[inputK];

      if (Cast(doc, inputK, depth + 1, convert, out var marshK))
        inputK = marshK;

      if (inputK is null)
        continue;

      if (Cast(doc, inputV, depth + 1, convert, out var marshV))
        inputV = marshV;

      inst[new GH_ObjectWrapper(inputK)] = new GH_ObjectWrapper(inputV);
    }

    marshDict = inst;

    return true;
  }

  private bool TryMarshTree(
    Rhino.RhinoDoc doc,
    IGH_Structure structure,
    int depth,
    bool convert,
    out IGH_DataTree? marshTree)
  {
    marshTree = null;

    // Each branch is marshalled and added under its own path, e.g. {0;0}:[g1,g2] becomes
    // {0;0}:[geometry1,geometry2] when both ids resolve.
    if (typeof(GH_Structure<GH_Guid>).IsAssignableFrom(structure.GetType()))
    {
      var result = new DataTree<object>();
      var ghTree = (GH_Structure<GH_Guid>)structure;
      for (int i = 0; i < ghTree.PathCount; i++)
      {
        GH_Path path = ghTree.get_Path(i);
        List<GH_Guid> items = ghTree.get_DataList(i);

        if (TryMarshEnumerable(doc, items, depth + 1, convert, out var marshEnumerItems))
          result.AddRange(marshEnumerItems, path);

        else
          return false;
      }

      marshTree = result;

      return true;
    }

    return false;
  }

  private bool TryMarshTree(
    Rhino.RhinoDoc doc,
    IGH_DataTree dataTree,
    int depth,
    bool convert,
    out IGH_DataTree? marshTree)
  {
    marshTree = null;
    if (typeof(DataTree<object>).IsAssignableFrom(dataTree.GetType()))
    {
      var result = new DataTree<object>();
      var ghTree = (DataTree<object>)dataTree;
      for (int i = 0; i < ghTree.BranchCount; i++)
      {
        GH_Path path = ghTree.Path(i);
        List<object> items = ghTree.Branch(i);

        if (TryMarshEnumerable(doc, items, depth + 1, convert, out var marshEnumerItems))
          result.AddRange(marshEnumerItems, path);

        else
          return false;
      }

      marshTree = result;

      return true;
    }

    return false;
  }

  private bool TryMarshFromGuid(
    Rhino.RhinoDoc doc,
    Guid id,
    [NotNullWhen(true)] out object? output)
  {
    output = null;
    // Success is reported only when the found proxy object carries Grasshopper geometry.
    ProxyRhinoObject result = _proxyObjs.Find(id);
    output = result.GhGeometry;

    return output is not null;
  }
  #endregion

  #region Private

  /// <summary>
  /// List converter, if any.
  /// </summary>
  private readonly IParamValueConverter? _converter;

  /// <summary>
  /// Whether has a list converter or not.
  /// </summary>
  private readonly bool _hasConverter;

  /// <summary>
  /// The proxy document.
  /// </summary>
  private readonly ProxyDocument _proxy;

  /// <summary>
  /// The proxy objects.
  /// </summary>
  private readonly ProxyObjectTable _proxyObjs;
  #endregion
}
