/*
 * Handles the canvas mouse and tooltip behaviour of script components: a double-click opens the
 * editor of either script base class. Tooltip text and description come from
 * Component_AbstractScript owners.
 */
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;


namespace ScriptComponents
{
  public class GenericScriptAttributes : GH_ComponentAttributes
  {
    public GenericScriptAttributes(IGH_Component comp)
      : base(comp)
    { }

    public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // Component_AbstractScript is tried before the Roslyn base; any other owner gets the default
      // double-click response.
      Component_AbstractScript comp_scripting = Owner as Component_AbstractScript;
      if(comp_scripting != null)
      {
        comp_scripting.ShowScriptEditor();
        return GH_ObjectResponse.Handled;
      }

      var comp_scriptingRoslyn = Owner as Component_AbstractScript_Roslyn;
      if(comp_scriptingRoslyn != null)
      {
        comp_scriptingRoslyn.ShowScriptEditor();
        return GH_ObjectResponse.Handled;
      }

      return base.RespondToMouseDoubleClick(sender, e);
    }

    public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
    {
      // The base tooltip is built first, so the script's text and description replace only the
      // parts that are non-empty; Roslyn owners keep the base tooltip.
      base.SetupTooltip(canvasPoint, e);

      Component_AbstractScript comp_scripting = Owner as Component_AbstractScript;
      if (comp_scripting != null)
      {
        if (!string.IsNullOrEmpty(comp_scripting.TooltipText))
          e.Text = comp_scripting.TooltipText;
        if (!string.IsNullOrEmpty(comp_scripting.TooltipDesc))
          e.Description = comp_scripting.TooltipDesc;
      }
    }
  }
}
