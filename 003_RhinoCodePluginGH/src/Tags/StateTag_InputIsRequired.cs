/*
 * Draws the "Required" state tag by hand rather than through the blank-icon helper. It uses an
 * orange gradient disc with a dark outline and an inner white highlight ring, then passes a
 * star-shaped polygon to the base polygon renderer. Every colour's alpha comes from the canvas
 * zoom-fade level, so the tag fades out as the canvas zooms away.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Grasshopper.Kernel;
using Grasshopper.GUI.Canvas;

namespace RhinoCodePluginGH.Tags
{
  public sealed class StateTag_InputIsRequired : GH_StateTag
  {
    public override string                Name
      => "Required";
    public override string                Description
      => "Input is required and must be provided a value before script can run.";
    public override Bitmap                Icon
      => AssemblyResources.GetBitmap("Modifier_InputIsRequired");

    #region render

    public override void Render(Graphics graphics)
    {
      // ZoomFadeLow serves as the alpha for every fill and pen below.
      int zoomFade = GH_Canvas.ZoomFadeLow;

      // Below an alpha of 5 the tag would be practically invisible, so nothing at all is drawn.
      if (zoomFade < 5)
        return;

      float x = Stage.X + 1f;
      float y = Stage.Y + 1f;
      // A 13×13 disc offset by 1 from the stage corner, centred at (x+6.5, y+6.5).
      var circle = new RectangleF(x, y, 13f, 13f);
      // Light orange at the top blends to deeper orange at the bottom, at full zoom-fade alpha.
      using var outsideFillBrush = new LinearGradientBrush(Stage, Color.FromArgb(zoomFade, 0xFF, 0xC8, 0x32), Color.FromArgb(zoomFade, 0xFF, 0x73, 0x0A), LinearGradientMode.Vertical) { WrapMode = WrapMode.TileFlipXY };
      // Transparent white at the top grows to 80% of the zoom-fade alpha at the bottom, so the
      // inner ring shows mostly along the lower edge.
      using var innerShadeBrush = new LinearGradientBrush(Stage, Color.FromArgb(0, Color.White), Color.FromArgb((int)System.Math.Round(zoomFade * 0.8), Color.White), LinearGradientMode.Vertical) { WrapMode = WrapMode.TileFlipXY };
      using var outlinePen = new LinearGradientBrush(Stage, Color.FromArgb((int)System.Math.Round(zoomFade * 0.2), Color.Black), Color.FromArgb((int)System.Math.Round(zoomFade * 0.8), Color.Black), LinearGradientMode.Vertical) { WrapMode = WrapMode.TileFlipXY };
      using var calcOutlinePen = new Pen(Color.FromArgb(zoomFade, 50, 50, 50));
      using var innerShadePen = new Pen(innerShadeBrush);
      graphics.FillEllipse(outsideFillBrush, circle);
      graphics.DrawEllipse(calcOutlinePen, circle);
      // The disc shrinks to 11×11 so the highlight ring is drawn just inside the dark outline.
      circle.Inflate(-1f, -1f);
      graphics.DrawEllipse(innerShadePen, circle);
      // Fifteen vertices, three per arm, outline a five-armed star around the disc centre: top,
      // right, lower right, lower left and left.
      var starPoints = new PointF[15]
      {
        new PointF(x + 5.6f, y + 2.5f),
        new PointF(x + 7.4f, y + 2.5f),
        new PointF(x + 7.1f, y + 5.7f),
        new PointF(x + 9.9f, y + 4.4f),
        new PointF(x + 10.5f, y + 6.3f),
        new PointF(x + 7.5f, y + 7f),
        new PointF(x + 9.6f, y + 9.4f),
        new PointF(x + 8.1f, y + 10.5f),
        new PointF(x + 6.5f, y + 7.7f),
        new PointF(x + 4.9f, y + 10.5f),
        new PointF(x + 3.5f, y + 9.4f),
        new PointF(x + 5.5f, y + 7f),
        new PointF(x + 2.5f, y + 6.3f),
        new PointF(x + 3.1f, y + 4.4f),
        new PointF(x + 5.9f, y + 5.7f)
      };
      RenderTagPolygonIcon(graphics, starPoints);
    }

    #endregion
  }
}
