// Stands in for the node editor's Grasshopper.GUI.Script.GH_ScriptEditorButton and the two snippet buttons of the script editor's toolbar.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.GUI.Script
{
  /// <summary>
  /// The base button does nothing by default. On mouse down, each snippet button sets its tooltip
  /// text and appends a fixed block of override stubs through the editor implementation. Their
  /// icons are blank 24 by 24 bitmaps.
  /// </summary>
  public abstract class GH_ScriptEditorButton
  {
    public Rectangle Bounds { get; set; }
    public bool Highlight { get; set; }
    public abstract Bitmap Icon { get; }
    public virtual bool HighlightOnHover => false;
    public virtual void FormHandleCreated(GH_ScriptEditor window) { }
    public virtual void FormHandleDestroyed(GH_ScriptEditor window) { }
    public virtual void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e) { }
    public virtual void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e) { }
  }

  /// <summary>Adds the preview overrides to the script's additional code.</summary>
  public class GH_PreviewSnippetButton : GH_ScriptEditorButton
  {
    public override Bitmap Icon { get; } = new Bitmap(24, 24);
    public override bool HighlightOnHover => true;

    public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
    {
      e.Title = "Preview overrides";
      e.Text = "Insert the preview overrides";
    }

    public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e) =>
      window.EditorImplementation.AppendSourceCode(new List<string>
      {
        "  public override BoundingBox ClippingBox",
        "  {",
        "    get { return BoundingBox.Empty; }",
        "  }",
        "  public override void DrawViewportWires(IGH_PreviewArgs args)",
        "  {",
        "  }",
        "  public override void DrawViewportMeshes(IGH_PreviewArgs args)",
        "  {",
        "  }",
      });
  }

  /// <summary>Adds the before- and after-solve overrides to the script's additional code.</summary>
  public class GH_BeforeAfterSolveInstanceSnippetButton : GH_ScriptEditorButton
  {
    public override Bitmap Icon { get; } = new Bitmap(24, 24);
    public override bool HighlightOnHover => true;

    public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
    {
      e.Title = "Solve overrides";
      e.Text = "Insert the before and after solve overrides";
    }

    public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e) =>
      window.EditorImplementation.AppendSourceCode(new List<string>
      {
        "  public override void BeforeRunScript()",
        "  {",
        "  }",
        "  public override void AfterRunScript()",
        "  {",
        "  }",
      });
  }
}
