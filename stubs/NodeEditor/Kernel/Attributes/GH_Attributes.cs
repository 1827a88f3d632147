// Stands in for the node editor's Grasshopper.Kernel.Attributes: the canvas attributes of objects and components (double click and tooltip).
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel.Attributes
{
  public class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
  {
    public GH_Attributes(T owner)
    {
      Owner = owner;
    }

    public T Owner { get; }

    public IGH_DocumentObject DocObject => Owner;

    public bool Selected { get; set; }

    public RectangleF Bounds { get; set; }

    /// <summary>Draws the object in one channel of the canvas (nothing is drawn here).</summary>
    protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

    public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;

    public virtual void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
    {
      e.Icon = Owner.Icon_24x24;
      e.Title = $"{Owner.Name} ({Owner.NickName})";
      e.Description = Owner.Description;
    }
  }

  public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
  {
    public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }
  }
}
