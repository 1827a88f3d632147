/*
 * Each class wraps an existing Grasshopper type hint so it can also act as an
 * IParamValueConverter. Id forwards to the hint's HintID and Name to its TypeName, so one Guid and
 * one label serve both roles. Every class here reports category "Rhino" and an empty description,
 * and only TargetType differs between them. None of these classes declares a conversion method of
 * its own; each adds only the properties shown on top of the inherited hint.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Runtime.Code.Execution;
using System;
using System.Drawing;

namespace RhinoCodePluginGH.Converters
{
  /// <summary>
  /// Adapts GH_ArcHint with the Arc struct as TargetType. DynamicConverter instead turns an Arc
  /// value into an ArcCurve, so the two converters name different types for the same input.
  /// </summary>
  public class ArcConverter : GH_ArcHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Arc);
  }
  /// <summary>
  /// Built on GH_BooleanHint_CS, one of four classes here, with double, int and string, whose base
  /// hint carries the _CS suffix; TargetType is bool, a value type.
  /// </summary>
  public class BooleanConverter : GH_BooleanHint_CS, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(bool);
  }
  /// <summary>
  /// TargetType is the Box struct. DynamicConverter turns a Box into a Brep through
  /// Brep.CreateFromBox, so this converter declares Box itself as its target rather than Brep.
  /// </summary>
  public class BoxConverter : GH_BoxHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Box);
  }

  /// <summary>
  /// Targets the Brep class, which is the same type DynamicConverter produces from Box and
  /// BoundingBox values.
  /// </summary>
  public class BrepConverter : GH_BrepHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Brep);
  }
  /// <summary>
  /// Targets the Circle struct, whereas DynamicConverter turns a Circle into an ArcCurve, a
  /// different type.
  /// </summary>
  public class CircleConverter : GH_CircleHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Circle);
  }
  /// <summary>
  /// TargetType is System.Drawing.Color, the only type in this file that the System.Drawing import
  /// is needed for.
  /// </summary>
  public class ColorConverter : GH_ColorHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Color);
  }
  /// <summary>
  /// TargetType names Complex unqualified, so it binds to whichever imported namespace declares
  /// that name; System.Numerics is not among the imports.
  /// </summary>
  public class ComplexConverter : GH_ComplexHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Complex);
  }
  /// <summary>
  /// Curve is an abstract base class, so this is a broader target than Line, Arc or Circle, which
  /// are structs and not Curve subclasses.
  /// </summary>
  public class CurveConverter : GH_CurveHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Curve);
  }
  /// <summary>
  /// TargetType is double on the GH_DoubleHint_CS base, the same pair PythonFloatConverter uses.
  /// The two differ in Id and Name because that class sets its own Guid and the name float.
  /// </summary>
  public class DoubleConverter : GH_DoubleHint_CS, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(double);
  }
  /// <summary>
  /// GeometryBase is the common base of Rhino geometry classes such as Brep, Curve, Mesh, Surface
  /// and SubD, making this the widest geometry target in the file.
  /// </summary>
  public class GeometryBaseConverter : GH_GeometryBaseHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(GeometryBase);
  }
  /// <summary>
  /// Targets System.DateTime, a value type. Like every class here, it takes its Guid and type name
  /// from the inherited hint rather than declaring them.
  /// </summary>
  public class DateTimeConverter : GH_DateTimeHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(DateTime);
  }
  /// <summary>
  /// Targets System.Guid. The Id property of this class is also a Guid, taken from HintID, and is
  /// unrelated to the values it targets.
  /// </summary>
  public class GuidConverter : GH_GuidHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Guid);
  }
  /// <summary>
  /// Targets int on GH_IntegerHint_CS. Description and Name are declared in the opposite order from
  /// the other classes, which has no effect because explicit interface members are matched by name.
  /// </summary>
  public class IntConverter : GH_IntegerHint_CS, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(int);
  }
  /// <summary>
  /// Targets the one-dimensional Interval struct, while UVIntervalConverter below covers the
  /// two-dimensional UVInterval.
  /// </summary>
  public class IntervalConverter : GH_IntervalHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Interval);
  }
  /// <summary>
  /// Targets the Line struct. DynamicConverter converts the same struct into a LineCurve, which is
  /// a Curve subclass and not a Line.
  /// </summary>
  public class LineConverter : GH_LineHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Line);
  }
  /// <summary>
  /// Targets Mesh, a GeometryBase subclass that none of DynamicConverter's branches produce.
  /// </summary>
  public class MeshConverter : GH_MeshHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Mesh);
  }
  /// <summary>
  /// Targets the Plane struct. Id and Name forward to GH_PlaneHint, so a different TypeName on that
  /// hint would also rename this converter.
  /// </summary>
  public class PlaneConverter : GH_PlaneHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Plane);
  }
  /// <summary>
  /// Targets the Point3d struct, which is a separate type from Vector3dConverter's Vector3d even
  /// though both hold three coordinates.
  /// </summary>
  public class Point3dConverter : GH_Point3dHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Point3d);
  }
  /// <summary>
  /// Polyline is a RhinoCommon class that does not derive from GeometryBase. DynamicConverter wraps
  /// it in a PolylineCurve, whereas this converter names Polyline itself.
  /// </summary>
  public class PolylineConverter : GH_PolylineHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Polyline);
  }
  /// <summary>
  /// Targets the Rectangle3d struct, which DynamicConverter instead turns into a NURBS curve
  /// through ToNurbsCurve.
  /// </summary>
  public class Rectangle3dConverter : GH_Rectangle3dHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Rectangle3d);
  }
  /// <summary>
  /// Targets string on GH_StringHint_CS. Unlike the bool, int and double targets of its _CS
  /// siblings, string is a reference type.
  /// </summary>
  public class StringConverter : GH_StringHint_CS, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(string);
  }
  /// <summary>
  /// Targets SubD, a GeometryBase subclass alongside Brep, Mesh and Surface.
  /// </summary>
  public class SubDConverter : GH_SubDHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(SubD);
  }
  /// <summary>
  /// Surface is an abstract base class that Brep does not derive from, so Brep values fall under
  /// BrepConverter's target rather than this one.
  /// </summary>
  public class SurfaceConverter : GH_SurfaceHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Surface);
  }
  /// <summary>
  /// Targets the Transform struct, a 4x4 matrix value rather than a geometry object.
  /// </summary>
  public class TransformConverter : GH_TransformHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Transform);
  }
  /// <summary>
  /// Targets UVInterval, the pair of U and V intervals, complementing IntervalConverter's single
  /// Interval.
  /// </summary>
  public class UVIntervalConverter : GH_UVIntervalHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(UVInterval);
  }
  /// <summary>
  /// Targets the Vector3d struct. Like every class here, it exposes Id and TargetType publicly,
  /// while Category, Name and Description are reachable only through IParamValueConverter.
  /// </summary>
  public class Vector3dConverter : GH_Vector3dHint, IParamValueConverter
  {
    /// <inheritdoc cref="IParamValueConverter.Id" />
    public Guid Id => HintID;
    /// <inheritdoc cref="IParamValueConverter.Category" />
    string IParamValueConverter.Category => "Rhino";
    /// <inheritdoc cref="IParamValueConverter.Name" />
    string IParamValueConverter.Name => TypeName;
    /// <inheritdoc cref="IParamValueConverter.Description" />
    string IParamValueConverter.Description => string.Empty;
    /// <inheritdoc cref="IParamValueConverter.TargetType" />
    public Type TargetType { get; } = typeof(Vector3d);
  }
}
