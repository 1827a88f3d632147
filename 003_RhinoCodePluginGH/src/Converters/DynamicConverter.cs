/*
 * Hands script inputs through unchanged, except for eight Rhino value-type shapes that Cast
 * rewraps as geometry objects. Lines, arcs, circles, polylines, ellipses and rectangles become
 * curves, while boxes and bounding boxes become Breps. Cast reports success in every case, and one
 * Guid and one name serve it both as converter and as Grasshopper type hint.
 */
using Rhino.Geometry;
using Rhino.Runtime.Code.Execution;
using System;

namespace RhinoCodePluginGH.Converters
{
  [ParamValueConverter("Python", "ghdoc Object", "rhinoscriptsyntax geometry")]
  public class DynamicConverter : ParamValueConverter, Grasshopper.Kernel.Parameters.IGH_TypeHint
  {
    public override Type TargetType { get; } = typeof(object);

    /// <summary>
    /// This Guid is also what IGH_TypeHint.HintID returns, so changing it changes both identities
    /// at once.
    /// </summary>
    public DynamicConverter() : base(new Guid("1c282eeb-dd16-439f-94e4-7d92b542fe8b")) { }

    /// <inheritdoc cref="Grasshopper.Kernel.Parameters.IGH_TypeHint.HintID" />
    Guid Grasshopper.Kernel.Parameters.IGH_TypeHint.HintID => Id;
    /// <inheritdoc cref="Grasshopper.Kernel.Parameters.IGH_TypeHint.TypeName" />
    string Grasshopper.Kernel.Parameters.IGH_TypeHint.TypeName => Name;

    public override bool Cast(object data, out object target)
    {
      target = data; // pass through by default

      // Branches compare exact types, so a subclass of Polyline skips its branch. For example, a
      // Circle becomes an ArcCurve and a Box becomes a Brep.
      Type inputType = target.GetType();

      if (inputType == typeof(Line))
        target = new LineCurve((Line)target);
      else if (inputType == typeof(Arc))
        target = new ArcCurve((Arc)target);
      else if (inputType == typeof(Circle))
        target = new ArcCurve((Circle)target);
      else if (inputType == typeof(Ellipse))
        target = ((Ellipse)target).ToNurbsCurve();
      else if (inputType == typeof(Box))
        target = Brep.CreateFromBox((Box)target);
      else if (inputType == typeof(BoundingBox))
        target = Brep.CreateFromBox((BoundingBox)target);
      else if (inputType == typeof(Rectangle3d))
        target = ((Rectangle3d)target).ToNurbsCurve();
      else if (inputType == typeof(Polyline))
        target = new PolylineCurve((Polyline)target);

      return true;
    }
  }
}
