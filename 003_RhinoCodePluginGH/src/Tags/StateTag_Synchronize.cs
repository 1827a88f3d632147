/*
 * Draws the "Synchronize" state tag. The base blank-tag renderer supplies the background and calls
 * RenderSymbol, which builds two interlocking open arcs. It turns their stroke into a filled
 * outline and hands that outline to the base freeform renderer.
 */
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry.Collections;
using Rhino.Runtime.Code;

namespace RhinoCodePluginGH.Tags
{
  public sealed class StateTag_Synchronize : GH_StateTag
  {
    public override string        Name
      => "Synchronize";
    public override string        Description
      => "Script contents are kept up-to-date with the referenced file.";
    public override Bitmap        Icon
      => AssemblyResources.GetBitmap("Modifier_Synchronize");

    #region render

    public override void Render(Graphics graphics)
    {
      RenderTagBlankIcon(graphics, RenderSymbol);
    }

    private void RenderSymbol(Graphics graphics, double alpha)
    {
      using var geometry = new System.Drawing.Drawing2D.GraphicsPath();
      // The first arc starts at 225° and sweeps 270° the other way. The second circle is shifted
      // diagonally by (3.3, −3.3) and sweeps +270° from 135°, so together the arcs form two loops.
      geometry.AddArc(Stage.X + 3.5f, Stage.Y + 6.8f, 4.7f, 4.7f, 225f, -270f);
      geometry.AddArc(Stage.X + 6.8f, Stage.Y + 3.5f, 4.7f, 4.7f, 135f, 270f);
      // Elements[0] is the horizontal scale of the current transform. Dividing by it keeps the
      // flattening tolerance roughly constant on screen. At scale 2 the width is 0.125, and at
      // scale 0.5 it is 0.5, which is clamped to 0.25.
      float x = graphics.Transform.Elements[0];
      float width = 0.25f / x;
      if (width < 0.01f) width = 0.01f;
      else if (width > 0.25f) width = 0.25f;
      using var pen = new Pen(Color.Black, 2f) { StartCap = System.Drawing.Drawing2D.LineCap.Round, EndCap = System.Drawing.Drawing2D.LineCap.Round };
      // Widen replaces the arcs with the outline of a 2-unit, round-capped stroke, using width as
      // the flatness, so the freeform renderer can fill it as a shape.
      geometry.Widen(pen, new System.Drawing.Drawing2D.Matrix(), width);
      pen.Dispose();
      RenderFreeformIcon(graphics, geometry);
      geometry.Dispose();
    }

    #endregion
  }
}
