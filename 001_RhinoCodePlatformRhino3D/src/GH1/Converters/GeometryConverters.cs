/*
 * Connects Grasshopper geometry parameters to RhinoCommon value types for script inputs and
 * outputs. Most classes are thin BaseHintWrapper subclasses that pair a type hint, a parameter
 * type and a value type and pass a category to the base. Point3dListConverter does its own work:
 * its static helpers create a list-access point parameter and write point outputs, and its Cast
 * flattens polyline curves, polylines or any enumerable into a Point3dList. PolylineConverter
 * builds a Polyline from an enumerable of points and leaves other values to its base.
 */
using System.Collections;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using RhinoCodePlatform.Rhino3D.GH;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

public sealed class PlaneConverter : BaseHintWrapper<GH_PlaneHint, Param_Plane, Plane>
{
  public PlaneConverter() : base("Rhino.A", default, null, "rhino", null)
  {
  }
}

public sealed class Point3dConverter : BaseHintWrapper<GH_Point3dHint, Param_Point, Point3d>
{
  public Point3dConverter() : base("Rhino.A", default, null, "rhino", null)
  {
  }
}

public sealed class Point3dListConverter : ParamValueConverter
{
  public static bool TryCreateParamFromType(Type type, out IGH_Param? param)
  {
    // IsAssignableFrom is tested in this direction, so any type Point3dList can be assigned to
    // matches too; a declared type of object also gets a point parameter.
    param = default;
    if (type.IsAssignableFrom(typeof(Point3dList)))
    {
      param = new Param_Point()
      {
        Access = GH_ParamAccess.list
      };
      return true;
    }
    return false;
  }

  public static bool TrySetData(RunContext context, ScriptParam scriptParam, IGH_DataAccess dataAccess, int index)
  {
    // The output is written only when the declared type matches and the named output can be read
    // as points; a false return lets the caller handle the value some other way.
    if (scriptParam.ValueType.Type.IsAssignableFrom(typeof(Point3dList)) &&
      context.Outputs.TryGet(scriptParam.Name, out IEnumerable<Point3d>? target))
    {
      dataAccess.SetDataList(index, target);
      return true;
    }
    return false;
  }

  public Point3dListConverter() : base(
    new ParamConverterIdentity(new Guid("b2ea84da-7a94-4144-9f7a-63167abd77e3"), "Point3dList", "teltera.gh1.rhino"),
    new ParamType(typeof(Point3dList)))
  {
    Category = "Rhino.A";
    Image = ConverterUtils.GetParamImage(new Param_Point());
    Description = "Converts to collection of three-dimensional points.\n" +
      "Primarily to convert Polyline into list of points to match legacy GHPython behaviour.\n" +
      "This is only supported in Rhino >= 8.7";
  }

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    target = default;
    if (data is PolylineCurve polyline)
    {
      target = new Point3dList();
      // Every vertex of the curve is copied by index into the new list.
      for (int i = 0; i < polyline.PointCount; i++)
        ((Point3dList) target).Add(polyline.Point(i));
      return true;
    }
    if (data is Polyline poly)
    {
      target = new Point3dList(poly);
      return true;
    }
    // Any other enumerable is filtered by OfType, so non-point items drop out silently; [point,
    // "a", point] gives two points, and a string gives an empty list that still counts as success.
    if (data is IEnumerable list)
    {
      target = new Point3dList(list.OfType<Point3d>());
      return true;
    }
    // Single values such as one Point3d are not converted.
    return false;
  }
}

public sealed class PointCloudConverter : BaseHintWrapper<GH_PointCloudHint, Param_PointCloud, PointCloud>
{
  public PointCloudConverter() :
    base("Rhino.D", default, null, "rhino", "Param_PointCloud_16x16")
  {
  }
}

public sealed class PolylineConverter : BaseHintWrapper<GH_PolylineHint, Param_Line, Polyline>, IRhinoListConverter
{
  public PolylineConverter() : base("Rhino.C", default, null, "rhino", null)
  {
  }

  bool IRhinoListConverter.CanCast(object? data)
  {
    if (data is null)
      return false;
    // Every non-null enumerable is accepted here, strings included.
    return typeof(IEnumerable).IsAssignableFrom(data.GetType());
  }

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    // Only an incoming null is passed through; an outgoing null is left to the base converter.
    if (data is null && ConvertDirection.Incoming == direction)
    {
      target = data;
      return true;
    }
    if (data is IEnumerable list)
    {
      // Items that are not Point3d are skipped, so an enumerable with no points gives an empty
      // polyline.
      target = new Polyline(list.OfType<Point3d>());
      return true;
    }
    return base.Cast(direction, data, out target);
  }
}

public sealed class Rectangle3dConverter : BaseHintWrapper<GH_Rectangle3dHint, Param_Rectangle, Rectangle3d>
{
  public Rectangle3dConverter() : base("Rhino.C", default, null, "rhino", null)
  {
  }
}

public sealed class SubDConverter : BaseHintWrapper<GH_SubDHint, Param_SubD, SubD>
{
  public SubDConverter() : base("Rhino.D", default, null, "rhino", null)
  {
  }
}

public sealed class SurfaceConverter : BaseHintWrapper<GH_SurfaceHint, Param_Surface, Surface>
{
  public SurfaceConverter() : base("Rhino.D", default, null, "rhino", null)
  {
  }
}

public sealed class TransformConverter : BaseHintWrapper<GH_TransformHint, Param_Transform, Transform>
{
  public TransformConverter() : base("Rhino.B", default, null, "rhino", null)
  {
  }
}

public sealed class UVIntervalConverter : BaseHintWrapper<GH_UVIntervalHint, Param_Interval2D, UVInterval>
{
  public UVIntervalConverter() : base("Rhino.A", default, null, "rhino", null)
  {
  }
}

public sealed class Vector3dConverter : BaseHintWrapper<GH_Vector3dHint, Param_Vector, Vector3d>
{
  public Vector3dConverter() : base("Rhino.A", default, null, "rhino", null)
  {
  }
}
