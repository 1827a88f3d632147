// Stands in for the node editor's Grasshopper.GUI helpers: fonts, tooltips, cursors, menu text boxes, panels, drawing and window placement.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI
{
  /// <summary>
  /// Gives plain Windows Forms and Eto helpers. Fonts are built from the generic sans-serif family.
  /// The cursor server only records the cursor name. The menu text box adds itself to the menu and
  /// passes on its inner text box's key and text events. The highlight box is a plain rectangle,
  /// and the radius is ignored. Icons are drawn at their own size in the centre of the box. The
  /// tooltip event is never raised. The assembly browser reports a change once its list differs
  /// from the one first added, and its centring ignores limitToScreen.
  /// </summary>
  public static class GH_FontServer
  {
    public static Font NewFont(Font font, FontStyle style) => new Font(font, style);

    public static Font Standard { get; } = new Font(FontFamily.GenericSansSerif, 8f);

    /// <summary>The standard font at the size used when the canvas is zoomed in.</summary>
    public static Font StandardAdjusted { get; } = new Font(FontFamily.GenericSansSerif, 8f * 0.9f);
  }

  public class GH_TooltipDisplayEventArgs : EventArgs
  {
    public Point Point { get; set; }
    public Image Icon { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public string Description { get; set; }
  }

  /// <summary>Fills a tooltip for the control it watches.</summary>
  public class GH_TooltipComponent : Component
  {
    public object Tag { get; set; }
    public Control Target { get; set; }
    public event EventHandler<GH_TooltipDisplayEventArgs> PopulateTooltip;
  }

  public class GH_CursorServer
  {
    public string Cursor { get; private set; }
    public void AttachCursor(GH_Canvas canvas, string name) => Cursor = name;
    public void ResetCursor(GH_Canvas canvas) => Cursor = null;
  }

  /// <summary>A text box in a menu: a menu item over a Windows Forms text box.</summary>
  public class GH_MenuTextBox : ToolStripControlHost
  {
    public delegate void KeyDownEventHandler(GH_MenuTextBox sender, KeyEventArgs e);
    public delegate void TextChangedEventHandler(GH_MenuTextBox sender, string text);

    public GH_MenuTextBox(ToolStrip menu, string text, bool enabled, int width) : base(new TextBox())
    {
      TextBox.Text = text;
      TextBox.Width = width;
      Enabled = enabled;
      TextBox.KeyDown += (s, e) => KeyDown?.Invoke(this, e);
      TextBox.TextChanged += (s, e) => TextChanged?.Invoke(this, TextBox.Text);
      menu.Items.Add(this);
    }

    public TextBox TextBox => (TextBox)Control;

    public new event KeyDownEventHandler KeyDown;
    public new event TextChangedEventHandler TextChanged;
  }

  public class GH_DoubleBufferedPanel : Panel
  {
    public GH_DoubleBufferedPanel()
    {
      DoubleBuffered = true;
    }
  }

  public static class GH_GraphicsUtil
  {
    public static void RenderHighlightBox(Graphics graphics, Rectangle box, int radius)
    {
      using (var pen = new Pen(SystemColors.Highlight))
        graphics.DrawRectangle(pen, box);
    }

    public static void RenderIcon(Graphics graphics, Rectangle box, Image icon)
    {
      if (icon != null)
        graphics.DrawImage(icon, box.X + (box.Width - icon.Width) / 2, box.Y + (box.Height - icon.Height) / 2, icon.Width, icon.Height);
    }
  }

  public static class GH_TextRenderingConstants
  {
    public static TextRenderingHint GH_CrispText => TextRenderingHint.ClearTypeGridFit;

    public static StringFormat NearCenter => new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
  }

  public static class GH_EtoUtil
  {
    /// <summary>Centres the window on the mouse, kept on the screen under it when asked.</summary>
    public static void CenterFormOnCursor(Eto.Forms.Window form, bool limitToScreen)
    {
      var mouse = Eto.Forms.Mouse.Position;
      var location = new Eto.Drawing.Point((int)mouse.X - form.Width / 2, (int)mouse.Y - form.Height / 2);
      var screen = limitToScreen ? Eto.Forms.Screen.FromPoint(mouse) : null;
      if (screen != null && !screen.WorkingArea.IsEmpty)
      {
        var area = screen.WorkingArea;
        location.X = (int)Math.Max(area.Left, Math.Min(location.X, area.Right - form.Width));
        location.Y = (int)Math.Max(area.Top, Math.Min(location.Y, area.Bottom - form.Height));
      }
      form.Location = location;
    }
  }

  /// <summary>The parameter names a variable-parameter component hands out.</summary>
  public class GH_VariableParameterManager
  {
    public Kernel.GH_StringPattern NameConstructor { get; set; }
  }

  public class GH_CustomReference
  {
    public System.Reflection.Assembly Assembly { get; set; }
  }

  /// <summary>The dialog listing the assemblies a script references.</summary>
  public class GH_AssemblyBrowser : Form
  {
    readonly System.Collections.Generic.List<string> m_original = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<string> Assemblies { get; } = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> ExtraAssemblies { get; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();

    public bool AssembliesChanged => !System.Linq.Enumerable.SequenceEqual(m_original, Assemblies);

    public void AddAssemblies(System.Collections.Generic.IEnumerable<string> assemblies)
    {
      m_original.AddRange(assemblies);
      Assemblies.AddRange(assemblies);
    }

    public void AssignExtraAssemblies(string source, System.Collections.Generic.List<string> assemblies) => ExtraAssemblies[source] = assemblies;

    public void CenterFormOnCursor(bool limitToScreen)
    {
      var cursor = Cursor.Position;
      StartPosition = FormStartPosition.Manual;
      Location = new Point(cursor.X - Width / 2, cursor.Y - Height / 2);
    }
  }
}
