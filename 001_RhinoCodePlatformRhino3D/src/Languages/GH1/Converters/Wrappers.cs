/*
 * Defines the concrete geometry and annotation converters. Each binds a Grasshopper type hint, a
 * parameter type and a Rhino type into BaseHintWrapper, so casting, identity, icon and description
 * all come from those types. A subclass adds only a category string and, for the annotation types,
 * an icon resource name. A base for converters built on a model type instead of a hint is also
 * defined.
 */
using System;
using System.Drawing;

using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  /// <summary>
  /// Takes its category from the caller and its icon and description from a fresh TParam, always
  /// using the parameter's own 24-pixel icon.
  /// </summary>
  public abstract class BaseModelConverter<TParam> : ParamValueConverter
    where TParam : Grasshopper.Kernel.IGH_Param, new()
  {
    protected BaseModelConverter(ParamConverterIdentity id, Type type, string category)
      : base(id, new ParamType(type))
    {
      var param = new TParam();
      Category = category;
      Image = ConverterUtils.GetParamImage(param);
      Description = ConverterUtils.GetParamDescription(param);
    }
  }

  public sealed class ArcConverter : BaseHintWrapper<GH_ArcHint, Param_Arc, Arc>
  {
    public ArcConverter() : base("Rhino.C") { }
  }

  public sealed class BoxConverter : BaseHintWrapper<GH_BoxHint, Param_Box, Box>
  {
    public BoxConverter() : base("Rhino.B") { }
  }

  public sealed class BrepConverter : BaseHintWrapper<GH_BrepHint, Param_Brep, Brep>
  {
    public BrepConverter() : base("Rhino.D") { }
  }

  public sealed class CircleConverter : BaseHintWrapper<GH_CircleHint, Param_Circle, Circle>
  {
    public CircleConverter() : base("Rhino.C") { }
  }

  public sealed class CurveConverter : BaseHintWrapper<GH_CurveHint, Param_Curve, Curve>
  {
    public CurveConverter() : base("Rhino.C") { }
  }

  public sealed class ExtrusionConverter : BaseHintWrapper<GH_ExtrusionHint, Param_Extrusion, Extrusion>
  {
    public ExtrusionConverter() : base("Rhino.D") { }
  }

  public sealed class GeometryBaseConverter : BaseHintWrapper<GH_GeometryBaseHint, Param_Geometry, GeometryBase>
  {
    public GeometryBaseConverter() : base("Rhino.D") { }
  }

  /// <summary>
  /// Besides its base converter behaviour, this class also lists IGooConverter among its
  /// interfaces.
  /// </summary>
  public sealed class GuidConverter : BaseHintWrapper<GH_GuidHint, Param_Guid, Guid>, IGooConverter, IParamValueConverter
  {
    public GuidConverter() : base("Rhino.B") { }
  }

  public sealed class HatchConverter : BaseHintWrapper<GH_HatchHint, Param_Hatch, Hatch>
  {
    /// <summary>
    /// The icon name is looked up with ResourceSupport.GetIcon, and the hatch parameter's own icon
    /// is used when that returns null. The leader, text dot and text entity converters below do the
    /// same.
    /// </summary>
    public HatchConverter() : base("Annotations", icon: "Param_HatchPattern_16x16") { }
  }

  public sealed class IntervalConverter : BaseHintWrapper<GH_IntervalHint, Param_Interval, Interval>
  {
    public IntervalConverter() : base("Rhino.A") { }
  }

  public sealed class LeaderConverter : BaseHintWrapper<GH_LeaderHint, Param_Leader, Leader>
  {
    public LeaderConverter() : base("Annotations", icon: "Param_Leader_16x16") { }
  }

  public sealed class LineConverter : BaseHintWrapper<GH_LineHint, Param_Line, Line>
  {
    public LineConverter() : base("Rhino.C") { }
  }

  public sealed class MeshConverter : BaseHintWrapper<GH_MeshHint, Param_Mesh, Mesh>
  {
    public MeshConverter() : base("Rhino.D") { }
  }

  public sealed class PlaneConverter : BaseHintWrapper<GH_PlaneHint, Param_Plane, Plane>
  {
    public PlaneConverter() : base("Rhino.A") { }
  }

  public sealed class Point3dConverter : BaseHintWrapper<GH_Point3dHint, Param_Point, Point3d>
  {
    public Point3dConverter() : base("Rhino.A") { }
  }

  public sealed class TextDotConverter : BaseHintWrapper<GH_TextDotHint, Param_TextDot, TextDot>
  {
    public TextDotConverter() : base("Annotations", icon: "Param_TextDot_16x16") { }
  }

  public sealed class TextEntityConverter : BaseHintWrapper<GH_TextEntityHint, Param_TextEntity, TextEntity>
  {
    public TextEntityConverter() : base("Annotations", icon: "Param_TextEntity_16x16") { }
  }
}
