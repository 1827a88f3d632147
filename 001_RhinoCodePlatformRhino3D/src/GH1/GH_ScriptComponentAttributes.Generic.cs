/*
 * Draws a progress bar for a Grasshopper component while a script runs. ShowProgress stores the
 * progress value and message, then asks the owner to redraw. Render draws the normal component
 * first and then the bar on the overlay channel. The contextual subclass also raises a Progress
 * event tagged with a component id. Its nested capture attributes sit on other components and pass
 * their progress to a shared parent, tagged with their own instance guid.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Eto.Forms;

using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

using RhinoCodePlatform.Rhino3D.GH;

namespace RhinoCodePlatform.Rhino3D.GH1;

public abstract class GH_ScriptComponentAttributes<TComponent> : GH_ComponentAttributes, IScriptAttribute where TComponent : GH_Component
{
  protected readonly TComponent m_owner;

  protected bool m_hasprogress;
  protected double m_progress;
  protected string m_progressMessage = string.Empty;

  protected static readonly Color s_pbarBgColor = Color.FromArgb(50, 77, 0);
  protected static readonly Color s_pbarFgColor = Color.FromArgb(140, 235, 0);


  public GH_ScriptComponentAttributes(TComponent owner) : base(owner) => m_owner = owner;

  /// <summary>
  /// Returns true only when the value or the message differs from the stored one, so repeating
  /// (0.5, "x") does no redraw and returns false. The bar shows only for values strictly between 0
  /// and 1, so 0 and 1 both hide it.
  /// </summary>
  public virtual bool ShowProgress(float progress, string message)
  {
    bool isNew = m_progress != progress || !message.Equals(m_progressMessage);
    if (isNew) {
      m_progress = progress;
      m_progressMessage = message;
      m_hasprogress = m_progress > 0 && m_progress < 1;

      // Expiring the display with a redraw request, then running one Eto event-loop iteration,
      // lets the new bar be painted before control returns to the caller.
      m_owner.OnDisplayExpired(true);

      var instance = Application.Instance;
      instance?.RunIteration();
    }

    return isNew;
  }

  protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
  {
    base.Render(canvas, graphics, channel);

    RenderProgress(canvas, graphics, channel);
  }

  protected void RenderProgress(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
  {
    // The bar is drawn only on the overlay channel, so it sits above other canvas content, and
    // only while progress is active.
    if (GH_CanvasChannel.Overlay != channel || !m_hasprogress)
      return;

    DrawProgress(canvas, graphics, channel);
  }

  protected void DrawProgress(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
  {
    // Below 90% zoom the component is too small for the bar, so it is drawn in screen space across
    // the whole canvas; the transform is reset and restored afterwards.
    bool zoomed = canvas.Viewport.Zoom < 0.9f;
    RectangleF bounds = zoomed ? canvas.Bounds : Bounds;

    var prevTrans = graphics.Transform;

    if (zoomed)
      graphics.ResetTransform();

    int radius = zoomed ? 4 : 2;
    int height = zoomed ? 8 : 6;

    // When zoomed out, 150 px is kept on each side: a 1000 px wide canvas gives a 700 px bar that
    // starts 150 px in and sits 50 px above the bottom. Canvases narrower than 400 px skip the
    // bar.
    int totalWidth = zoomed ? (int)bounds.Width - 300 : (int)bounds.Width;

    if (zoomed && totalWidth < 100) {
      graphics.Transform = prevTrans;
      return;
    }

    int left = zoomed ? (int)bounds.Left + 150 : (int)bounds.Left;
    int top = zoomed ? (int)bounds.Bottom - 50 : (int)bounds.Bottom + 4;

    Rectangle totalR = new(left, top, totalWidth, height);
    // The filled part scales with progress and is inset by 1 px on every side. For example, a 200
    // px bar at 0.25 gives a 50x6 rectangle, shrunk to 48x4.
    Rectangle progressR = new(left, top, (int)(totalWidth * m_progress), height);
    progressR.Inflate(-1, -1);

    using (var totalP = CreateRoundedRectanglePath(totalR, radius))
    using (var progressP = CreateRoundedRectanglePath(progressR, radius - 1))
    using (var bgB = new SolidBrush(s_pbarBgColor))
    using (var bgP = new Pen(bgB, 1f))
    using (var fgB = new SolidBrush(s_pbarFgColor))
    {
      graphics.FillPath(bgB, totalP);
      graphics.FillPath(fgB, progressP);

      if (!string.IsNullOrEmpty(m_progressMessage)) {
        var pfont = zoomed ? GH_FontServer.Standard : GH_FontServer.StandardAdjusted;
        SizeF pSize = graphics.MeasureString(m_progressMessage, pfont);

        // When zoomed out, the message is left-aligned above the bar. Otherwise it is centred on
        // the component below the bar.
        float pLeft = zoomed ? left + 1 : left + (bounds.Width - pSize.Width) / 2;
        float pTop = zoomed ? top - pSize.Height - 5 : top + height + 4;

        graphics.DrawString(m_progressMessage, pfont, bgB, pLeft, pTop);
      }
    }

    graphics.Transform = prevTrans;
  }

  /// <summary>
  /// Builds the outline from four quarter arcs, clockwise from the top-left corner. CloseFigure
  /// joins them with straight edges. A radius of 2 gives 4x4 corner arcs.
  /// </summary>
  protected static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
  {
    GraphicsPath roundedRect = new();

    int diameter = cornerRadius * 2;
    Size size = new(diameter, diameter);
    Rectangle arc = new(rect.Location, size);

    roundedRect.AddArc(arc, 180, 90);

    arc.X = rect.Right - diameter;
    roundedRect.AddArc(arc, 270, 90);

    arc.Y = rect.Bottom - diameter;
    roundedRect.AddArc(arc, 0, 90);

    arc.X = rect.Left;
    roundedRect.AddArc(arc, 90, 90);

    roundedRect.CloseFigure();

    return roundedRect;
  }
}

public class GH_ScriptComponentAttributes_Contextual : GH_ScriptComponentAttributes<GH_Component>
{
  public event GH_ScriptComponentAttributes_ContextualHandler Progress;

  public GH_ScriptComponentAttributes_Contextual(GH_Component owner) : base(owner) { }

  public GH_ComponentAttributes CreateCaptureAttributes(GH_Component component)
  {
    return new GH_ScriptComponentCaptureAttributes(component, this);
  }

  /// <summary>
  /// Updates the shared bar and notifies Progress listeners only when the base call reports a
  /// change.
  /// </summary>
  public bool ShowProgress(System.Guid id, float progress, string message)
  {
    bool changed = ShowProgress(progress, message);
    if (changed) {
      var handler = Progress;
      handler?.Invoke(this, id, progress, message);
    }

    return changed;
  }

  /// <summary>
  /// Attached to another component so that the parent's bar and event report that component's
  /// progress under its InstanceGuid.
  /// </summary>
  sealed class GH_ScriptComponentCaptureAttributes : GH_ComponentAttributes, IScriptAttribute
  {
    readonly System.Guid _instanceId;
    readonly GH_ScriptComponentAttributes_Contextual _parent;

    public GH_ScriptComponentCaptureAttributes(IGH_Component component, GH_ScriptComponentAttributes_Contextual parent)
      : base(component)
    {
      _instanceId = component.InstanceGuid;
      _parent = parent;
    }

    public bool ShowProgress(float progress, string message) => _parent.ShowProgress(_instanceId, progress, message);
  }
}
