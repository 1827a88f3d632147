/*
 * Headered panel that shows debug output in a terminal placed under the header inside a
 * PixelLayout. The header's clear and copy buttons and the right-click context menu both come from
 * ClearOutputCommand and CopyOutputCommand, which call ClearContents and CopyContents on
 * rcd.DebugTerminal. GetOutputStream and GetErrorStream wrap the same terminal and differ only in
 * the last TerminalStream flag.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Menus;
using RhinoCodeEditor.Themes;

using RhinoCodeEditor.Debugger.Commands;
#pragma warning disable RC1009 //RhinoCommon API
#pragma warning disable RC1010 //System.IO API

namespace RhinoCodeEditor.Debugger.Controls
{
  class DebuggerOutputTray : HeaderedPanel
  {
    readonly PixelLayout _container = new PixelLayout();
    readonly ITerminal _terminal = new Terminal();
    /// <summary>
    /// Context menu offering the same clear and copy commands as the header buttons.
    /// </summary>
    class TerminalContextMenu : BaseContextMenu
    {
      public TerminalContextMenu()
      {
        Items.Add(RCD.Find<ClearOutputCommand>().CreateMenuItem());
        Items.Add(RCD.Find<CopyOutputCommand>().CreateMenuItem());
      }
    }
    readonly TerminalContextMenu _contextMenu = new TerminalContextMenu();
    public DebuggerOutputTray()
    {
      m_header.RightTray.AddToTray(RCD.Find<ClearOutputCommand>().CreateButton(true), false);
      m_header.RightTray.AddToTray(RCD.Find<CopyOutputCommand>().CreateButton(true), false);
      m_header.LeftTraysSpacing = RCD.LayoutSpacing;
      m_header.RightTraysSpacing = RCD.LayoutSpacing;
      m_header.LeftTraysPadding = RCD.LayoutPadding;
      m_header.RightTraysPadding = RCD.LayoutPadding;
      _container.Add(m_header, 0, 0);
      // The terminal starts just below the header's current height; OnSizeChanged later stretches
      // it over the remaining space.
      _container.Add((Control)_terminal, 0, m_header.Height);
      Content = _container;
      HeaderText = "Debug Output";
      HeaderHeight = RCD.MinHeaderHeight;
    }
    public TerminalStream GetOutputStream() => new TerminalStream(_terminal, false, false);
    /// <summary>
    /// Same terminal as GetOutputStream; only the third flag is true.
    /// </summary>
    public TerminalStream GetErrorStream() => new TerminalStream(_terminal, false, true);
    public void ClearContents() => _terminal.ClearText();
    public void CopyContents() => _terminal.CopyText();
    public override void UpdateTheme()
    {
      base.UpdateTheme();
      (_terminal as IThemeable)?.UpdateTheme();
      _contextMenu.UpdateTheme();
    }
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Only the alternate mouse button opens the menu.
      if (e.Buttons == MouseButtons.Alternate)
        _contextMenu.Show();
    }
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // Zero-size updates are ignored; otherwise the terminal gets the height left under the
      // header, e.g. a 400x300 panel with a 24-pixel header gives a 400x276 terminal.
      if (Size.Width > 0 && Size.Height > 0)
      {
        _container.Size = Size;
        m_header.Width = Width;
        ((Control)_terminal).Size = new Size(Size.Width, Size.Height - m_header.Height);
      }
    }
  }
}
