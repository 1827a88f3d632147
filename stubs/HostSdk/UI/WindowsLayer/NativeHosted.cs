// Stands in for the host's Eto controls that native code hosts (thumbnail list, breadcrumb, new-content control, collapsible section): the window contract each platform layer overrides, and the factory hooks native code calls.
using System;
using System.Drawing;
using Rhino.Render;

namespace Rhino.UI.Controls
{
  /// <summary>An Eto panel that native code places in one of its windows.</summary>
  public class NativeHostedPanel : Eto.Forms.Panel
  {
    /// <summary>The native window it is placed in.</summary>
    public new IntPtr Parent { get; set; }

    /// <summary>The native object that stands for it; none while no native code holds it.</summary>
    public IntPtr CppPointer { get; protected set; }

    public virtual IntPtr HolderParent { get; set; }

    public virtual void Move(Rectangle rect, bool bRepaint, bool bRepaintNC)
    {
    }

    public virtual bool Shown { get => Visible; set => Visible = value; }
  }

  public interface ICollapsibleSection
  {
    IntPtr Parent { get; set; }
    IntPtr CppPointer { get; }
    void Move(Rectangle rect, bool bRepaint, bool bRepaintNC);
  }

  public static class CollapsibleSectionImpl
  {
    /// <summary>Wraps a native collapsible section by its pointer.</summary>
    public static ICollapsibleSection NewNativeWrapper(IntPtr cpp)
    {
      return new NativeSection { CppPointer = cpp };
    }

    class NativeSection : ICollapsibleSection
    {
      public IntPtr Parent { get; set; }
      public IntPtr CppPointer { get; set; }

      public void Move(Rectangle rect, bool bRepaint, bool bRepaintNC)
      {
      }
    }
  }
}

namespace Rhino.UI.Controls.Thumbnaillist
{
  [Eto.Handler(typeof(IHandler))]
  public class ThumbnailList : NativeHostedPanel
  {
    public ThumbnailList(RenderContentKind kind)
    {
      Kind = kind;
    }

    public RenderContentKind Kind { get; }

    public bool TreeModeOnly { get; set; }

    public new interface IHandler : Eto.Forms.Panel.IHandler
    {
    }
  }
}

namespace Rhino.UI.Controls.ThumbnailUI
{
  public static class ThumbnailListImpl
  {
    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent, IntPtr cec, int tree_mode);
  }
}

namespace Rhino.UI.Controls.BreadCrumb
{
  public class BreadCrumb : NativeHostedPanel
  {
  }
}

namespace Rhino.UI.Controls.BreadCrumbUI
{
  public static class BreadCrumbImpl
  {
    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent);
  }
}

namespace Rhino.UI.Controls.NewContentControl
{
  public class IPENewContentCtrl : NativeHostedPanel
  {
  }
}

namespace Rhino.UI.Controls.NewContentControlUI
{
  public static class NewContentCtrlImpl
  {
    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent);
  }
}

namespace Rhino.Resources
{
  /// <summary>The host's resource images are read through Rhino.UI.DrawingUtilities; this namespace holds nothing the Windows layer calls.</summary>
  static class NamespaceHolder
  {
  }
}
