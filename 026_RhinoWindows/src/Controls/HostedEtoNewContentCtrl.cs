/*
 * Lets native code create a Windows-hosted Eto new-content control, with the empty
 * EtoNewContentCtrlEx sitting between IPENewContentCtrl and the hosted class. SetCppHooks
 * registers a static factory delegate. The factory builds an instance, assigns the native parent
 * window handle and returns the instance's native pointer. Each instance wraps itself in an
 * EtoElementHost, and placement, visibility and enabled state go to that host.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.NewContentControl;
using Rhino.UI.Controls.NewContentControlUI;
using RhinoWindows.Interop;
#pragma warning disable 1591

namespace RhinoWindows.Controls
{
  class EtoNewContentCtrlEx : IPENewContentCtrl
  {
  }

  class HostedEtoNewContentCtrl : EtoNewContentCtrlEx
  {
    [DllImport("User32", CharSet = CharSet.Auto)]
    internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndParent);

    static IntPtr Windows_CreateFromCppProc(IntPtr hwndParent)
    {
      var thumb_from_cpp = new HostedEtoNewContentCtrl();
      thumb_from_cpp.Parent = hwndParent;
      return thumb_from_cpp.CppPointer;
    }

    internal static void SetCppHooks()
    {
      // Tell C++ that if someone wants to make a Windows version of NewContentCtrlImpl, it
      // should call my factory method
      UnsafeNativeMethods.RHC_Rdk_NewContentCtrl_SetPlatformCallbacks(create_from_cpp_proc);
    }

    internal static NewContentCtrlImpl.CREATEFROMCPPPROC create_from_cpp_proc = Windows_CreateFromCppProc;

    public HostedEtoNewContentCtrl()
    {
      // Host must be set here, because Move, Shown, Enabled and HolderParent all dereference it.
      Host = new EtoElementHost(this, null);
    }

    // Provide a parent for a custom Windows version
    public override IntPtr HolderParent
    {
      get{return Host.Handle;}
      // Reparents the host window under the given handle. The getter still returns the host's own
      // handle, not the value that was set.
      set{SetParent(Host.Handle, value);}
    }

    HostedEtoNewContentCtrl Holder { get; set; }
    EtoElementHost Host { get; set; }

    public override void Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC)
    {
      Host.Location = rect.Location;
      Host.Size = rect.Size;
    }

    public override bool Shown
    {
      get { return Host.Visible; }
      set { Host.Visible = value; }
    }

    public override bool Enabled
    {
      get { return Host.Enabled; }
      set { Host.Enabled = value; }
    }
  }
}
