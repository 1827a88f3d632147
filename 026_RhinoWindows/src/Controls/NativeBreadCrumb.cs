/*
 * Declares the Eto breadcrumb base that the hosted breadcrumb derives from. It also declares a WPF
 * HwndHost that embeds a native window. The native pointer is wrapped at construction, parented
 * when WPF builds the window, and moved whenever WPF repositions it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.BreadCrumb;
using RhinoWindows.Interop;

namespace RhinoWindows.Controls
{
  /// <summary>
  /// EtoBreadCrumbEx exists to allow me to call the protected Rhino.UI.Controls.BreadCrumb methods
  /// from my HostedEtoBreadCrumb class
  /// </summary>
  class EtoBreadCrumbEx : BreadCrumb
  {
    public EtoBreadCrumbEx()
    {
    }
  }

  class NativeWindowsBreadCrumb : HwndHost
  {
    ICollapsibleSection m_impl;

    public NativeWindowsBreadCrumb(IntPtr cpp)
    {
      m_impl = CollapsibleSectionImpl.NewNativeWrapper(cpp);
    }

    protected override HandleRef BuildWindowCore(HandleRef hwndParent)
    {
      m_impl.Parent = hwndParent.Handle;
      // The parent must be assigned first, so the HWND handed back to WPF belongs to a window
      // already placed under the WPF parent.
      var hwnd = UnsafeNativeMethods.IRhinoUiWindow_GetHwnd(m_impl.CppPointer);
      return new System.Runtime.InteropServices.HandleRef(this, hwnd);
    }

    protected override void DestroyWindowCore(HandleRef hwnd)
    {
    }

    protected override void OnWindowPositionChanged(Rect rc)
    {
      // WPF gives edges as doubles, and each edge is truncated to int before width and height are
      // taken. For example, Left 10.7 and Right 110.2 give x 10 and width 100.
      m_impl.Move(new Rectangle((int)rc.Left, (int)rc.Top, (int)rc.Right - (int)rc.Left, (int)rc.Bottom - (int)rc.Top), true, true);
    }
  }
}
