using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// One recent or opening file: its name and folder under a file icon.
  /// </summary>
  class Thumbnail : Control
  {
    public Thumbnail()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
    }

    public string Filename { get; set; } = "";

    /// <summary>
    /// The place in the recent-file list; -1 for a thumbnail that is in no list.
    /// </summary>
    public int Index { get; set; } = -1;

    public void SetFile(string filename)
    {
      Filename = filename ?? "";
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (string.IsNullOrEmpty(Filename))
        return;
      var icon = new Rectangle(4, 4, Height - 8, Height - 8);
      e.Graphics.DrawIcon(SystemIcons.WinLogo, icon);
      var text = new Rectangle(icon.Right + 6, 0, Width - icon.Right - 6, Height);
      TextRenderer.DrawText(e.Graphics, Path.GetFileName(Filename) + "\n" + Path.GetDirectoryName(Filename), Rhino.UI.Fonts.SmallFont, text, Color.Black, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
    }
  }
}
