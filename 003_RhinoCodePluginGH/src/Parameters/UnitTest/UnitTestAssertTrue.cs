/*
 * Implements a floating Grasshopper parameter that checks every value it receives and draws a
 * PASS, FAIL or SKIP capsule. After collection, PostProcessData reduces the whole input tree to
 * one boolean, adds an error for each false or non-boolean item, and replaces the stored data with
 * that single result. The attributes read AssertTrue when rendering, and a locked parameter shows
 * a gray SKIP instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace RhinoCodePluginGH.Parameters.UnitTest
{

public sealed class UnitTestAssertTrue : GH_Param<GH_Boolean>
{
  const string DEFAULT_NAME = "Assert True";
  const string DEFAULT_NICKNAME = "AT";

  static readonly Color s_assertTrueColor = Color.FromArgb(208, 231, 0);
  static readonly Color s_assertFalseColor = Color.FromArgb(255, 0, 72);
  static readonly Color s_assertTrueColorSelected = Color.FromArgb(159, 177, 0);
  static readonly Color s_assertFalseColorSelected = Color.FromArgb(180, 0, 51);

  readonly Bitmap m_icon;

  public bool AssertTrue { get; private set; }

  protected override Bitmap Icon => m_icon;

  public override Guid ComponentGuid { get; } = new Guid("0890a32c-4e30-4f06-a98f-ed62b45838cf");
  public override GH_Exposure Exposure { get; } = GH_Exposure.hidden;
  public override GH_ParamKind Kind { get; } = GH_ParamKind.floating;

  public override string NickName
  {
    get => base.NickName;
    set
    {
      // Re-solving after a rename refreshes the error messages, which are prefixed with the
      // nickname.
      base.NickName = value;
      ExpireSolution(true);
    }
  }

  public UnitTestAssertTrue() : base(DEFAULT_NAME, DEFAULT_NICKNAME, "Asserts all input values for truthy", "Maths", "Operators", GH_ParamAccess.tree)
  {
    m_icon = AssemblyResources.GetBitmap(GetType().Assembly, "ScriptComponent");
    WireDisplay = GH_ParamWireDisplay.faint;
  }

  public override void CreateAttributes() =>
    Attributes = new AssertTrueAttributes(this);

  public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
  {
    Menu_AppendWireDisplay(menu);
    Menu_AppendDisconnectWires(menu);
  }

  public override void PostProcessData()
  {
    base.PostProcessData();
    // Clearing first leaves only failures from the current input.
    ClearRuntimeMessages();

    if (m_data.DataCount > 0)
      AssertTrue = AssertStructure(m_data);
    else
    {
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Data");
      AssertTrue = false;
    }

    // The tree is replaced by one value at path {0}, index 0, so downstream objects see only the
    // pass or fail result.
    m_data.Clear();
    var path = new GH_Path(0);
    m_data.EnsurePath(path);
    m_data.Insert(new GH_Boolean(AssertTrue), path, 0);
  }

  bool AssertStructure(IGH_Structure data)
  {
    // res stays null until the first item, so input whose branches hold no items reports false;
    // otherwise it is the AND of all items, e.g. true, true, false gives false.
    bool? res = null;
    foreach (var path in data.Paths)
    {
      var i = 0;
      foreach (var item in data.get_Branch(path))
      {
        var result = false;
        // Anything that is not a GH_Boolean, including null, counts as false.
        if (item is GH_Boolean b)
          result = b.Value;

        if (!result)
        {
          var nn = NickName + ": ";
          // The location appends the item index to the branch path, e.g. item 2 in branch {0;1} is
          // reported as {0;1;2}.
          var msg = $"Expected True, Received False - {path.AppendElement(i)}";
          // The prefix is dropped while the default name or nickname is in use.
          if (NickName == DEFAULT_NAME || NickName == DEFAULT_NICKNAME)
            nn = string.Empty;

          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, nn + msg);
        }

        if (res != null)
          res &= result;
        else
          res = result;

        i++;
      }
    }
    
    return res ?? false;
  }

  private sealed class AssertTrueAttributes : GH_Attributes<UnitTestAssertTrue>
  {
    readonly UnitTestAssertTrue m_owner;

    public AssertTrueAttributes(UnitTestAssertTrue component) : base(component)
    {
      m_owner = component;
    }

    protected override void Layout()
    {
      // The capsule keeps a fixed 128 by 64 size regardless of its text.
      Bounds = new RectangleF(Pivot.X, Pivot.Y, 128, 64);
    }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      switch (channel)
      {
        case GH_CanvasChannel.Wires:
          RenderIncomingWires(canvas.Painter, m_owner.Sources, m_owner.WireDisplay);
          break;
        case GH_CanvasChannel.Objects:
          DrawAssertion(canvas, graphics);
          break;
        default:
          base.Render(canvas, graphics, channel);
          break;
      }
    }

    void DrawAssertion(GH_Canvas canvas, Graphics graphics)
    {
      var bounds = Bounds;
      // Nothing is drawn when the bounds, grown by 10 units, fall outside the viewport.
      if (!canvas.Viewport.IsVisible(ref bounds, 10.0f))
        return;

      var style = GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, Selected, Owner.Locked, true);
      var msg = "";
      Color color;

      if (m_owner.Locked)
      {
        msg = "SKIP";
        color = Color.DarkGray;
      }
      else
      {
        msg = m_owner.AssertTrue ? "PASS" : "FAIL";
        // The color depends on both the result and the selection, with darker shades while
        // selected.
        color = m_owner.AssertTrue ? Selected 
          ? s_assertTrueColorSelected : s_assertTrueColor
          : Selected 
          ? s_assertFalseColorSelected : s_assertFalseColor;
      }

      var bounds2 = GH_Convert.ToRectangle(Bounds);
      var capsule = GH_Capsule.CreateCapsule(bounds2, GH_Palette.Normal, 3, 20);
      capsule.AddInputGrip(InputGrip.Y);
      capsule.AddOutputGrip(OutputGrip.Y);
      capsule.RenderEngine.RenderGrips_Alternative(graphics);
      capsule.RenderEngine.RenderBackground_Alternative(graphics, color, false);
      capsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, style);

      // When the canvas is scaled below half size, only the colored capsule is drawn, without
      // text.
      if (graphics.Transform.Elements[0] < 0.5f)
        return;

      var font = GH_FontServer.StandardAdjusted;
      using var fontMsg = new Font(font.FontFamily, font.Size * 2, FontStyle.Italic);
      using var brushMsg = new SolidBrush(Color.White);
      var fsizeMsg = graphics.MeasureString(msg, fontMsg);

      // Centers the text, e.g. in a 128-wide capsule a 60-wide string starts 34 units from the
      // left edge.
      float ptmx = bounds2.X + ((bounds2.Width - fsizeMsg.Width) / 2);
      float ptmy = bounds2.Y + ((bounds2.Height - fsizeMsg.Height) / 2);

      graphics.DrawString(msg, fontMsg, brushMsg, ptmx, ptmy);
    }
  }
}
}
