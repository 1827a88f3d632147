// Stands in for the node editor's canvas attributes of objects (Grasshopper.Kernel.GH_Attributes<T>) and components (Grasshopper.Kernel.Attributes): layout, pivot, grips, double click and tooltip.
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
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

    public PointF Pivot { get; set; }

    public PointF InputGrip => new PointF(Bounds.Left, (Bounds.Top + Bounds.Bottom) / 2);

    public PointF OutputGrip => new PointF(Bounds.Right, (Bounds.Top + Bounds.Bottom) / 2);

    /// <summary>The attributes of the object this one belongs to (a component's, for its parameters); null for a top-level object.</summary>
    public IGH_Attributes Parent => (Owner as IGH_Param)?.OwnerComponent()?.Attributes;

    public IGH_Attributes GetTopLevel => Parent?.GetTopLevel ?? this;

    /// <summary>Sizes the object around its pivot.</summary>
    protected virtual void Layout() => Bounds = new RectangleF(Pivot, Bounds.Size);

    /// <summary>With no canvas to wait for, the layout is redone at once.</summary>
    public void ExpireLayout() => Layout();

    public void PerformLayout() => Layout();

    /// <summary>Draws the wires that come into the object (nothing is drawn here).</summary>
    protected void RenderIncomingWires(GH_Painter painter, IEnumerable<IGH_Param> sources, GH_ParamWireDisplay style) { }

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

}

namespace Grasshopper.Kernel.Attributes
{
  public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
  {
    public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }
  }
}
