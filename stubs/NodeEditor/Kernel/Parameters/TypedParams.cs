// Stands in for the node editor's typed parameters in Grasshopper.Kernel.Parameters: each holds values of one kind (as goo) and names itself.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Number : GH_PersistentParam<GH_Number>
  {
    public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{05d181a7-466a-4c92-ba68-d2a284715d42}");
  }

  public class Param_Integer : GH_PersistentParam<GH_Integer>
  {
    public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{1b37a98b-3553-4190-9f05-0e1b11deb483}");
  }

  public class Param_Boolean : GH_PersistentParam<GH_Boolean>
  {
    public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{ff6a95fd-522b-4ef7-991f-3452795c6c8d}");
  }

  /// <summary>
  /// From here down, each parameter holds IGH_Goo, so it accepts any goo. The real classes are each
  /// typed to their own goo, such as Param_Colour to GH_Colour, Param_Guid to GH_Guid and
  /// Param_Interval to GH_Interval, and they cast incoming data to that kind.
  /// </summary>
  public class Param_Colour : GH_PersistentParam<IGH_Goo>
  {
    public Param_Colour() : base("Colour", "Col", "Contains a collection of colours", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{fc08c92b-3c74-476a-bc94-981dbcb2796d}");
  }

  public class Param_Complex : GH_PersistentParam<IGH_Goo>
  {
    public Param_Complex() : base("Complex", "Complex", "Contains a collection of complex numbers", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{eb43727c-cc21-402b-b7a1-cedfc7247ad9}");
  }

  public class Param_DateTimeFormat : GH_PersistentParam<IGH_Goo>
  {
    public Param_DateTimeFormat() : base("Time", "Time", "Contains a collection of dates and times", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{edca9b77-1b12-4c5c-aca0-eab1203f0d3d}");
  }

  public class Param_FilePath : GH_PersistentParam<IGH_Goo>
  {
    public Param_FilePath() : base("File Path", "File", "Contains a collection of file paths", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{c339e093-84f1-40cf-be17-12a8e69aea83}");
  }

  public class Param_Guid : GH_PersistentParam<IGH_Goo>
  {
    public Param_Guid() : base("Guid", "ID", "Contains a collection of unique identifiers", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{bba26ac3-9bcc-432a-8c80-5ed1b375c113}");
  }

  public class Param_Interval : GH_PersistentParam<IGH_Goo>
  {
    public Param_Interval() : base("Domain", "Dom", "Contains a collection of one-dimensional domains", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{b9852778-d8ec-44a2-9163-d056bc9a45b9}");
  }

  public class Param_Interval2D : GH_PersistentParam<IGH_Goo>
  {
    public Param_Interval2D() : base("Domain²", "Dom²", "Contains a collection of two-dimensional domains", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{82ef2822-c3fd-44cb-ace3-64f6877229bb}");
  }

  public class Param_Transform : GH_PersistentParam<IGH_Goo>
  {
    public Param_Transform() : base("Transform", "X", "Contains a collection of transformations", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{cd43aba9-7012-4eec-af43-fd624165659d}");
  }

  /// <summary>
  /// The real geometry parameters derive from GH_PersistentGeometryParam of their goo, for example
  /// Param_Point from GH_PersistentGeometryParam&lt;GH_Point&gt;, and they preview and bake their
  /// geometry. This stub derives them from the plain persistent base and gives them neither.
  /// </summary>
  public class Param_Point : GH_PersistentParam<IGH_Goo>
  {
    public Param_Point() : base("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{407fd76c-f3ac-42af-8d9e-fa0a15accc26}");
  }

  public class Param_Vector : GH_PersistentParam<IGH_Goo>
  {
    public Param_Vector() : base("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{df59a79b-e676-4afe-9e48-0d4c3406a75d}");
  }

  public class Param_Plane : GH_PersistentParam<IGH_Goo>
  {
    public Param_Plane() : base("Plane", "Pln", "Contains a collection of planes", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{db7c1415-f6f4-4f0f-8a4e-57633db02141}");
  }

  public class Param_Line : GH_PersistentParam<IGH_Goo>
  {
    public Param_Line() : base("Line", "Ln", "Contains a collection of line segments", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{eabe0366-a7ce-4b7e-bff5-8ae515f62285}");
  }

  public class Param_Circle : GH_PersistentParam<IGH_Goo>
  {
    public Param_Circle() : base("Circle", "Circle", "Contains a collection of circles", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{fe517395-8f21-475a-aa38-b4de6fa1de28}");
  }

  public class Param_Arc : GH_PersistentParam<IGH_Goo>
  {
    public Param_Arc() : base("Arc", "Arc", "Contains a collection of arcs", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{62f44abf-76d7-4a3f-a571-8d0eaa65b26e}");
  }

  public class Param_Rectangle : GH_PersistentParam<IGH_Goo>
  {
    public Param_Rectangle() : base("Rectangle", "Rec", "Contains a collection of rectangles", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{b540ad75-d4ad-4915-8abc-7cd4afcc9d53}");
  }

  public class Param_Box : GH_PersistentParam<IGH_Goo>
  {
    public Param_Box() : base("Box", "Box", "Contains a collection of boxes", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{734929fc-3727-4bac-bd7d-2037900eed46}");
  }

  public class Param_Curve : GH_PersistentParam<IGH_Goo>
  {
    public Param_Curve() : base("Curve", "Crv", "Contains a collection of curves", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{5640f202-1f9c-4215-9898-89529cee9376}");
  }

  public class Param_Surface : GH_PersistentParam<IGH_Goo>
  {
    public Param_Surface() : base("Surface", "Srf", "Contains a collection of surfaces", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{c8d4df16-a855-48c1-8ec1-d5c273e47aba}");
  }

  public class Param_Brep : GH_PersistentParam<IGH_Goo>
  {
    public Param_Brep() : base("Brep", "Brep", "Contains a collection of boundary representations", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{574bfd14-c894-409e-bf0e-6732b3296f2d}");
  }

  public class Param_Extrusion : GH_PersistentParam<IGH_Goo>
  {
    public Param_Extrusion() : base("Extrusion", "Ext", "Contains a collection of extrusions", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{e226c695-cd53-441b-8187-f11fcd413a82}");
  }

  public class Param_SubD : GH_PersistentParam<IGH_Goo>
  {
    public Param_SubD() : base("SubD", "SubD", "Contains a collection of subdivision surfaces", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{0fd078eb-a166-4a48-9b55-0ce2325d0bf2}");
  }

  public class Param_Mesh : GH_PersistentParam<IGH_Goo>
  {
    public Param_Mesh() : base("Mesh", "Mesh", "Contains a collection of polygon meshes", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{87fbf072-7dcd-4afa-92e5-64c51d7a4a98}");
  }

  public class Param_PointCloud : GH_PersistentParam<IGH_Goo>
  {
    public Param_PointCloud() : base("Point Cloud", "PC", "Contains a collection of point clouds", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{371e6e0f-eb97-47d0-9e29-1a089f8f1fee}");
  }

  public class Param_Geometry : GH_PersistentParam<IGH_Goo>
  {
    public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{20218844-7114-4e8f-a2ce-0cc7e49b4b04}");
  }

  public class Param_InstanceReference : GH_PersistentParam<IGH_Goo>
  {
    public Param_InstanceReference() : base("Block Instance", "Inst", "Contains a collection of block instances", "Params", "Geometry", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{ce54046b-f8cf-4a4e-9e8b-489736b0f734}");
  }

  public class Param_Hatch : GH_PersistentParam<IGH_Goo>
  {
    public Param_Hatch() : base("Hatch", "Hatch", "Contains a collection of hatches", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{e4bde04e-2fc2-430e-840b-56c3670be051}");
  }

  public class Param_TextDot : GH_PersistentParam<IGH_Goo>
  {
    public Param_TextDot() : base("Text Dot", "Dot", "Contains a collection of text dots", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{e8fa202e-975c-4c31-9e95-7c211908bd6f}");
  }

  public class Param_TextEntity : GH_PersistentParam<IGH_Goo>
  {
    public Param_TextEntity() : base("Text Entity", "Text", "Contains a collection of text entities", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{2cc57d81-deae-44a4-86f4-fa8847c453ab}");
  }

  public class Param_Leader : GH_PersistentParam<IGH_Goo>
  {
    public Param_Leader() : base("Leader", "Leader", "Contains a collection of leaders", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{f4f19996-3c0e-4775-9ba8-bf44ed7c080d}");
  }

  public class Param_LinearDimension : GH_PersistentParam<IGH_Goo>
  {
    public Param_LinearDimension() : base("Linear Dimension", "Dim", "Contains a collection of linear dimensions", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{4c88a057-c33f-47c1-a72b-acead008bd34}");
  }

  public class Param_AngularDimension : GH_PersistentParam<IGH_Goo>
  {
    public Param_AngularDimension() : base("Angular Dimension", "Dim", "Contains a collection of angular dimensions", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{21ffa1db-e8be-4040-b4fe-bc5ee6bef2ad}");
  }

  public class Param_RadialDimension : GH_PersistentParam<IGH_Goo>
  {
    public Param_RadialDimension() : base("Radial Dimension", "Dim", "Contains a collection of radial dimensions", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{968a2721-dd8e-4baf-84bf-ae8bc1888ff8}");
  }

  public class Param_OrdinateDimension : GH_PersistentParam<IGH_Goo>
  {
    public Param_OrdinateDimension() : base("Ordinate Dimension", "Dim", "Contains a collection of ordinate dimensions", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{dfaac846-e824-40c9-a6b3-4f9e2ce58413}");
  }

  public class Param_Centermark : GH_PersistentParam<IGH_Goo>
  {
    public Param_Centermark() : base("Center Mark", "Mark", "Contains a collection of center marks", "Params", "Annotations", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{b291554e-1427-4853-aa2a-b113caa40804}");
  }
}
