// Stands in for the host's dock-bar creation options (Rhino.UI.Internal.TabPanels): where a panel's bar docks and its saved placement.
using System;
using System.Drawing;

namespace Rhino.UI.Internal.TabPanels
{
  public enum ControlBarDockLocation
  {
    left,
    right,
    top,
    bottom
  }

  public enum ControlBarStyle
  {
    Docked,
    Floating
  }

  /// <summary>A bar's placement as the host saved it.</summary>
  public class ControlBarPlacementInfo
  {
    public Guid BarId { get; set; }
    public int DockBar { get; set; }
    public bool Docking { get; set; }
    public int DpiRead { get; set; }
    public bool Floating { get; set; }
    public bool Horz { get; set; }
    public int MruDockId { get; set; }
    public Rectangle MruDockPos { get; set; }
    public Point MruFloatPos { get; set; }
    public int MruFloatStyle { get; set; }
    public int MruWidth { get; set; }
    public Point Position { get; set; }
    public bool Visible { get; set; }
  }

  public class ControlBarCreateOptions
  {
    public Guid Id { get; set; }
    public bool Visible { get; set; }
    public Point FloatPoint { get; set; }
    public Size DockedSize { get; set; }
    public ControlBarDockLocation ControlLocation { get; set; }
    public ControlBarStyle ControlStyle { get; set; }
    public ControlBarPlacementInfo PlacementInfo { get; set; }
  }
}
