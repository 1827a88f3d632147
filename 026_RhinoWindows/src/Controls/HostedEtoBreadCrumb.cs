/*
 * Lets native code get a Windows-hosted Eto breadcrumb. SetCppHooks gives native code a static
 * factory delegate. When native code calls it with a parent window handle, the factory builds an
 * instance, gives it that parent and returns the instance's native pointer. Each instance wraps
 * itself in an EtoElementHost, and moving, showing and enabling are all forwarded to that host.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.BreadCrumbUI;
using RhinoWindows.Interop;

namespace RhinoWindows.Controls
{
  internal class HostedEtoBreadCrumb : EtoBreadCrumbEx
  {
    [DllImport("User32", CharSet = CharSet.Auto)]
    internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndParent);

    static IntPtr Windows_CreateFromCppProc(IntPtr hwndParent)
    {
      var thumb_from_cpp = new HostedEtoBreadCrumb();
      thumb_from_cpp.Parent = hwndParent;
      return thumb_from_cpp.CppPointer;
    }

    internal static void SetCppHooks()
    {
      // Tell C++ that if someone wants to make a Windows version of BreadCrumbImpl, it
      // should call my factory method
      UnsafeNativeMethods.RHC_Rdk_BreadCrumb_SetPlatformCallbacks(create_from_cpp_proc);
    }

    /// <summary>
    /// Kept in a static field so the delegate stays reachable for as long as native code may call
    /// through the function pointer made from it.
    /// </summary>
    internal static BreadCrumbImpl.CREATEFROMCPPPROC create_from_cpp_proc = Windows_CreateFromCppProc;

    public HostedEtoBreadCrumb()
    {
      Host = new EtoElementHost(this, null);
    }

    // Provide a parent for a custom Windows version
    public override IntPtr HolderParent
    {
      get{return Host.Handle;}
      set{SetParent(Host.Handle, value);}
    }

    HostedEtoBreadCrumb Holder { get; set; }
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
