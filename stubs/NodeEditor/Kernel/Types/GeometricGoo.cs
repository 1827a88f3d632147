// Stands in for the node editor's geometry goo (Grasshopper.Kernel.Types.GH_Point ... GH_Centermark): goo wrapping one kind of the host's geometry.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  /// <summary>Goo wrapping a geometry value; valid when it holds one.</summary>
  public abstract class GH_GeometricGoo<T> : GH_Goo<T>
  {
    /// <summary>
    /// Unlike the real GH_GeometricGoo, this class has no bounding box, transform or morph members.
    /// </summary>
    protected GH_GeometricGoo() { }
    protected GH_GeometricGoo(T value) : base(value) { }
    /// <summary>
    /// Validity here means only non-null, so a struct such as Point3d is always valid. The real goo
    /// also asks the geometry's own IsValid.
    /// </summary>
    public override bool IsValid => m_value != null;
    public override string TypeDescription => $"A {TypeName.ToLowerInvariant()}";
    public override string ToString() => IsValid ? TypeName : $"Null {TypeName}";
  }

  public class GH_Point : GH_GeometricGoo<Point3d>
  {
    public GH_Point() { }
    public GH_Point(Point3d value) : base(value) { }
    public override string TypeName => "Point";
    public override IGH_Goo Duplicate() => new GH_Point(m_value);
  }

  public class GH_PointCloud : GH_GeometricGoo<PointCloud>
  {
    public GH_PointCloud() { }
    public GH_PointCloud(PointCloud value) : base(value) { }
    public override string TypeName => "Point Cloud";
    public override IGH_Goo Duplicate() => new GH_PointCloud(m_value);
  }

  public class GH_Curve : GH_GeometricGoo<Curve>
  {
    public GH_Curve() { }
    public GH_Curve(Curve value) : base(value) { }
    public override string TypeName => "Curve";
    /// <summary>
    /// The copy shares the same Curve object, so editing one changes the other. The real goo
    /// duplicates the geometry.
    /// </summary>
    public override IGH_Goo Duplicate() => new GH_Curve(m_value);
  }

  public class GH_Extrusion : GH_GeometricGoo<Extrusion>
  {
    public GH_Extrusion() { }
    public GH_Extrusion(Extrusion value) : base(value) { }
    public override string TypeName => "Extrusion";
    public override IGH_Goo Duplicate() => new GH_Extrusion(m_value);
  }

  public class GH_Surface : GH_GeometricGoo<Surface>
  {
    public GH_Surface() { }
    public GH_Surface(Surface value) : base(value) { }
    public override string TypeName => "Surface";
    public override IGH_Goo Duplicate() => new GH_Surface(m_value);
  }

  public class GH_Brep : GH_GeometricGoo<Brep>
  {
    public GH_Brep() { }
    public GH_Brep(Brep value) : base(value) { }
    public override string TypeName => "Brep";
    public override IGH_Goo Duplicate() => new GH_Brep(m_value);
  }

  public class GH_SubD : GH_GeometricGoo<SubD>
  {
    public GH_SubD() { }
    public GH_SubD(SubD value) : base(value) { }
    public override string TypeName => "SubD";
    public override IGH_Goo Duplicate() => new GH_SubD(m_value);
  }

  public class GH_Mesh : GH_GeometricGoo<Mesh>
  {
    public GH_Mesh() { }
    public GH_Mesh(Mesh value) : base(value) { }
    public override string TypeName => "Mesh";
    public override IGH_Goo Duplicate() => new GH_Mesh(m_value);
  }

  public class GH_Hatch : GH_GeometricGoo<Hatch>
  {
    public GH_Hatch() { }
    public GH_Hatch(Hatch value) : base(value) { }
    public override string TypeName => "Hatch";
    public override IGH_Goo Duplicate() => new GH_Hatch(m_value);
  }

  public class GH_TextDot : GH_GeometricGoo<TextDot>
  {
    public GH_TextDot() { }
    public GH_TextDot(TextDot value) : base(value) { }
    public override string TypeName => "Text Dot";
    public override IGH_Goo Duplicate() => new GH_TextDot(m_value);
  }

  public class GH_TextEntity : GH_GeometricGoo<TextEntity>
  {
    public GH_TextEntity() { }
    public GH_TextEntity(TextEntity value) : base(value) { }
    public override string TypeName => "Text";
    public override IGH_Goo Duplicate() => new GH_TextEntity(m_value);
  }

  public class GH_Leader : GH_GeometricGoo<Leader>
  {
    public GH_Leader() { }
    public GH_Leader(Leader value) : base(value) { }
    public override string TypeName => "Leader";
    public override IGH_Goo Duplicate() => new GH_Leader(m_value);
  }

  public class GH_AngularDimension : GH_GeometricGoo<AngularDimension>
  {
    public GH_AngularDimension() { }
    public GH_AngularDimension(AngularDimension value) : base(value) { }
    public override string TypeName => "Angular Dimension";
    public override IGH_Goo Duplicate() => new GH_AngularDimension(m_value);
  }

  public class GH_LinearDimension : GH_GeometricGoo<LinearDimension>
  {
    public GH_LinearDimension() { }
    public GH_LinearDimension(LinearDimension value) : base(value) { }
    public override string TypeName => "Linear Dimension";
    public override IGH_Goo Duplicate() => new GH_LinearDimension(m_value);
  }

  public class GH_RadialDimension : GH_GeometricGoo<RadialDimension>
  {
    public GH_RadialDimension() { }
    public GH_RadialDimension(RadialDimension value) : base(value) { }
    public override string TypeName => "Radial Dimension";
    public override IGH_Goo Duplicate() => new GH_RadialDimension(m_value);
  }

  public class GH_OrdinateDimension : GH_GeometricGoo<OrdinateDimension>
  {
    public GH_OrdinateDimension() { }
    public GH_OrdinateDimension(OrdinateDimension value) : base(value) { }
    public override string TypeName => "Ordinate Dimension";
    public override IGH_Goo Duplicate() => new GH_OrdinateDimension(m_value);
  }

  public class GH_Centermark : GH_GeometricGoo<Centermark>
  {
    public GH_Centermark() { }
    public GH_Centermark(Centermark value) : base(value) { }
    public override string TypeName => "Centermark";
    public override IGH_Goo Duplicate() => new GH_Centermark(m_value);
  }
}
