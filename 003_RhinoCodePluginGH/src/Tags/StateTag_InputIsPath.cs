/*
 * Draws the "Input Is Path" state tag. The base blank-tag renderer draws the tag and calls
 * RenderSymbol back with an alpha. RenderSymbol draws two stacked dots and two parallel slashes on
 * top, all shaded with a vertical black gradient.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.Kernel;

namespace RhinoCodePluginGH.Tags
{
  public sealed class StateTag_InputIsPath : GH_StateTag
  {
    public override string                Name
      => "Input Is Path";
    public override string                Description
      => "Input string is treated as script path.";
    public override Bitmap                Icon
      => AssemblyResources.GetBitmap("Modifier_InputIsPath");

    #region render

    public override void Render(Graphics graphics)
    {
      RenderTagBlankIcon(graphics, RenderSymbol);
    }

    private void RenderSymbol(Graphics graphics, double alpha)
    {
      // The gradient fades from 20% to 80% of the supplied alpha, so an alpha of 255 gives 51 at
      // the top and 204 at the bottom.
      int a1 = System.Convert.ToInt32(alpha * 0.2d);
      int a2 = System.Convert.ToInt32(alpha * 0.8d);
      using var brush = new LinearGradientBrush(Stage, Color.FromArgb(a1, Color.Black), Color.FromArgb(a2, Color.Black), LinearGradientMode.Vertical);
      using var pen = new Pen(brush, 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round, };
      // Dots
      graphics.FillEllipse(brush, new RectangleF(Stage.X + 2.5f, Stage.Y + 3f, 2.5f, 2.5f));
      // The second dot sits 3 units below the first, at the same x.
      graphics.FillEllipse(brush, new RectangleF(Stage.X + 2.5f, Stage.Y + 6f, 2.5f, 2.5f));
      // Slashes
      graphics.DrawLine(pen, Stage.X + 11.5f, Stage.Y + 3.5f, Stage.X + 8.5f, Stage.Y + 11.5f);
      // Both slashes drop 8 units while moving 3 units left, and they are 3 units apart, so they
      // stay parallel.
      graphics.DrawLine(pen, Stage.X + 8.5f, Stage.Y + 3.5f, Stage.X + 5.5f, Stage.Y + 11.5f);
    }

    #endregion
  }
}
