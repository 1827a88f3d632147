using System;
using System.Collections;
using System.Drawing;

using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;


namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  internal static class ConverterUtils
  {
    /// <summary>
    /// An identifier class of iron python "tuple" type.
    /// We have to use that since tuples can't be casted to IEnumerable in c# side.
    /// Implicit and explicit cast operations are also might effect the returned types,
    /// e.g:
    ///  - c# `a tuple of (string, string, string, string, string)` implicitly casted to `string`
    ///  - in py `tuple of (*string)` is converted to RubyArray and casted to c# IEnumerable{object}
    /// <see href="https://docs.microsoft.com/en-us/dotnet/csharp/language-reference/operators/user-defined-conversion-operators"/>
    /// </summary>
    private const string IPY_TUPLE = "IronPython.Runtime.PythonTuple";

    public static ImageSet GetParamImage(IGH_Param param, string icon)
    {
      var t = new ImageInstance<System.Drawing.Bitmap>(ResourceSupport.GetIcon(icon) ?? param.Icon_24x24);
      return new ImageSet(t, t);
    }

    public static ImageSet GetParamImage(IGH_Param param)
    {
      var t = new ImageInstance<System.Drawing.Bitmap>(param.Icon_24x24);
      return new ImageSet(t, t);
    }

    public static string GetParamDescription(IGH_Param param)
    {
      var desc = param.Description;
      if (string.IsNullOrWhiteSpace(desc)) { return string.Empty; }
      return desc.Replace("Contains a collection", "Converts to collection");
    }

    /// <summary>
    /// A tuple expands only at depth 0, so a returned tuple becomes a list but nested tuples stay
    /// single items.
    /// </summary>
    public static ExpandKind GetExpandKind(object data, int depth)
    {
      if (data == null) { return ExpandKind.Item; }

      var typeName = data.GetType().FullName;

      // Tuples are matched by type name because they cannot be cast to IEnumerable here.
      if (typeName.Contains(IPY_TUPLE))
      {
        return depth == 0 ? ExpandKind.Enumerable : ExpandKind.Item;
      }

      return GetExpandKind(data);
    }

    public static ExpandKind GetExpandKind(object data)
    {
      if (data == null) { return ExpandKind.Item; }

      var typeName = data.GetType().FullName;

      if(typeName.Contains(IPY_TUPLE))
      {
        return ExpandKind.Item;
      }

      // Order matters: string, Polyline, PointCloud and ParticleSystem are enumerable but must
      // stay single items, and dictionaries must be caught before the general enumerable case.
      switch (data)
      {
        case string _:
        case Polyline _:
        case PointCloud _:
        case ParticleSystem _:
          return ExpandKind.Item;

        case IGH_Structure _:
          return ExpandKind.GH_Struct;

        case IGH_DataTree _:
          return ExpandKind.GH_DataTree;

        case IDictionary _:
          return ExpandKind.Dictionary;

        case IEnumerable _:
          return ExpandKind.Enumerable;

        default:
          return ExpandKind.Item;
      }
    }

    /// <summary>
    /// Returns false when no list converter is given, it declines the value, or its cast fails;
    /// converted is then null.
    /// </summary>
    public static bool TryConvertRhinoList(IRhinoListConverter converter, ConvertDirection direction, object data, out object converted)
    {
      converted = null;

      if (converter != null && converter.CanCast(data))
      {
        if (converter.Cast(direction, data, out converted))
        {
          return true;
        }
      }

      return false;
    }
  }
}
