using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.UI.Internal.TabPanels;
using RhinoWindows.Interop;

namespace RhinoWindows.Controls
{
  /// <summary>
  /// Where a dock bar sits: one of the main frame's four dock sites, by the native dock id, or
  /// floating. A panel's requested location converts to the matching dock site.
  /// </summary>
  public struct DockBarDockLocation : IEquatable<DockBarDockLocation>
  {
    // The main frame's dock site ids.
    const int TOP = 0xE81B;
    const int LEFT = 0xE81C;
    const int RIGHT = 0xE81D;
    const int BOTTOM = 0xE81E;

    readonly int m_id;

    DockBarDockLocation(int id)
    {
      m_id = id;
    }

    public static readonly DockBarDockLocation Floating = new DockBarDockLocation(0);

    public int Id => m_id;

    public static explicit operator DockBarDockLocation(int dockId) => new DockBarDockLocation(dockId);

    public static implicit operator DockBarDockLocation(ControlBarDockLocation location)
    {
      switch (location)
      {
        case ControlBarDockLocation.left: return new DockBarDockLocation(LEFT);
        case ControlBarDockLocation.right: return new DockBarDockLocation(RIGHT);
        case ControlBarDockLocation.top: return new DockBarDockLocation(TOP);
        default: return new DockBarDockLocation(BOTTOM);
      }
    }

    public static bool operator ==(DockBarDockLocation a, DockBarDockLocation b) => a.m_id == b.m_id;
    public static bool operator !=(DockBarDockLocation a, DockBarDockLocation b) => a.m_id != b.m_id;
    public bool Equals(DockBarDockLocation other) => m_id == other.m_id;
    public override bool Equals(object obj) => obj is DockBarDockLocation other && Equals(other);
    public override int GetHashCode() => m_id;
  }

  public class DockBarCreateOptions
  {
    public bool Visible { get; set; }
    public Point FloatPoint { get; set; }
    public DockBarDockLocation DockLocation { get; set; }
    public ControlBarStyle DockStyle { get; set; }
  }

  /// <summary>
  /// A bar's saved placement, applied after the bar is placed.
  /// </summary>
  public class DockBarInfo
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

  public class DockBarSizes
  {
    public Size DockedRightOrLeft { get; set; }
    public Size DockedTopOrButtom { get; set; }
  }

  /// <summary>
  /// A native dock bar of the main frame, known by its id once created.
  /// </summary>
  public class DockBar
  {
    static readonly Dictionary<Guid, DockBar> g_bars = new Dictionary<Guid, DockBar>();

    protected DockBar(Guid id)
    {
      Id = id;
    }

    public Guid Id { get; }

    public DockBarSizes Sizes { get; } = new DockBarSizes();

    DockBarInfo m_bar_info;

    public bool IsVisible { get; private set; }

    /// <summary>
    /// Creates the native bar; only a created bar is known by its id.
    /// </summary>
    public bool Create(DockBarCreateOptions options)
    {
      if (!UnsafeNativeMethods.RHC_DockBar_Create(Id, options.Visible, options.DockLocation.Id, options.FloatPoint.X, options.FloatPoint.Y))
        return false;
      IsVisible = options.Visible;
      g_bars[Id] = this;
      return true;
    }

    public void SetBarInfo(DockBarInfo info)
    {
      m_bar_info = info;
    }

    public static DockBar FromDictionary(Guid id) => g_bars.TryGetValue(id, out var bar) ? bar : null;

    public static bool Float(Guid id, Point point) => FromDictionary(id)?.Float(point) ?? false;

    public static bool Dock(Guid id, DockBarDockLocation location) => FromDictionary(id) is object && UnsafeNativeMethods.RHC_DockBar_Dock(id, location.Id);

    public static bool Show(Guid id, bool show)
    {
      var bar = FromDictionary(id);
      return bar is object && (show ? bar.Show() : bar.Hide());
    }

    /// <summary>
    /// Forgets the bar and destroys its native window; false for an unknown id.
    /// </summary>
    public static bool UnhookDeleteAndDestroyDockBar(Guid id)
    {
      if (!g_bars.Remove(id))
        return false;
      UnsafeNativeMethods.RHC_DockBar_Destroy(id);
      return true;
    }

    public bool Float(Point point) => UnsafeNativeMethods.RHC_DockBar_Float(Id, point.X, point.Y);

    public bool Show() => SetVisible(true);

    public bool Hide() => SetVisible(false);

    bool SetVisible(bool visible)
    {
      if (!UnsafeNativeMethods.RHC_DockBar_Show(Id, visible))
        return false;
      IsVisible = visible;
      return true;
    }

    public void StartDrag(Point screenStartPoint) => UnsafeNativeMethods.RHC_DockBar_StartDrag(Id, screenStartPoint.X, screenStartPoint.Y);

    public void ResizeFloating(Size size) => UnsafeNativeMethods.RHC_DockBar_ResizeFloating(Id, size.Width, size.Height);

    public void ToggleDocking() => UnsafeNativeMethods.RHC_DockBar_ToggleDocking(Id);
  }

  /// <summary>
  /// The dock bar that holds a tabbed panel.
  /// </summary>
  public class TabPanelDockBar : DockBar
  {
    public TabPanelDockBar(ControlBarCreateOptions options, Guid id) : base(id)
    {
      Options = options;
    }

    public ControlBarCreateOptions Options { get; }
  }
}
