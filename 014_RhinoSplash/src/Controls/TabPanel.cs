/*
 * Draws a row of equal-width tab headers and turns a mouse release over one of them into a change
 * of ActiveTab. The setter raises TabDeactivated for the old tab before TabActivated for the new
 * one, then repaints. OnPaint and OnMouseUp both use TabBounds, so hit-testing matches what is
 * drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// The strip of tab headers (New, Recent, License) above the splash's main body.
  /// </summary>
  class TabPanel : Control
  {
    /// <summary>
    /// These are parallel arrays: the title at each index labels the tab at the same index, and the
    /// index also picks the header's slot from the left.
    /// </summary>
    static readonly Tabs[] g_tabs = { Tabs.New, Tabs.Recent, Tabs.License };
    static readonly string[] g_titles = { "New", "Recent", "License" };

    Tabs m_active_tab = Tabs.None;

    public TabPanel()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
    }

    public event EventHandler<TabActivatedEventArgs> TabActivated;
    public event EventHandler<TabDeactivatedEventArgs> TabDeactivated;

    /// <summary>
    /// Setting another tab deactivates the one before (unless None) and then activates the new one
    /// (unless None); setting the active tab again does nothing.
    /// </summary>
    public Tabs ActiveTab
    {
      get { return m_active_tab; }
      set
      {
        if (value == m_active_tab)
          return;
        var previous = m_active_tab;
        m_active_tab = value;
        if (previous != Tabs.None)
          TabDeactivated?.Invoke(this, new TabDeactivatedEventArgs(previous));
        if (value != Tabs.None)
          TabActivated?.Invoke(this, new TabActivatedEventArgs(value));
        Invalidate();
      }
    }

    Rectangle TabBounds(int index)
    {
      // Integer division: at a Width of 301, each of the three headers is 100 wide, so the
      // rightmost pixel belongs to no header.
      int width = Width / g_tabs.Length;
      return new Rectangle(index * width, 0, width, Height);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      for (int i = 0; i < g_tabs.Length; i++)
      {
        // A click on the header that is already active still reaches the setter, but it changes
        // nothing because the setter returns early.
        if (TabBounds(i).Contains(e.Location))
          ActiveTab = g_tabs[i];
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      for (int i = 0; i < g_tabs.Length; i++)
      {
        var r = TabBounds(i);
        bool active = g_tabs[i] == m_active_tab;
        using (var brush = new SolidBrush(active ? Color.White : BackColor))
          e.Graphics.FillRectangle(brush, r);
        TextRenderer.DrawText(e.Graphics, g_titles[i], Rhino.UI.Fonts.NormalFont, r, active ? Color.Black : Color.DimGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
      }
    }
  }
}
