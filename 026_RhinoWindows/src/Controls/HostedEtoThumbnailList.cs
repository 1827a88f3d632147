/*
 * Lets native code create a Windows-hosted Eto thumbnail list. SetCppHooks registers a static
 * factory delegate. Native code calls it with a parent window, a second pointer and a tree-mode
 * flag, and gets back the new list's native pointer. Each list wraps itself in an EtoElementHost,
 * which receives its placement, visibility and enabled state.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.ThumbnailUI;
using Rhino.UI.Controls.Thumbnaillist;
using RhinoWindows.Interop;

#pragma warning disable 1591

namespace RhinoWindows.Controls
{
  internal class HostedEtoThumbnailList : EtoThumbnailListEx
  {
    [DllImport("User32", CharSet = CharSet.Auto)]
    internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndParent);

    static IntPtr Windows_CreateFromCppProc(IntPtr hwndParent, IntPtr cec, int tree_mode)
    {
      var thumb_from_cpp = new HostedEtoThumbnailList(RenderContentKind.None);
      thumb_from_cpp.Parent = hwndParent;
      // Native code passes an int flag: any nonzero value, such as 1, turns tree-only mode on, and
      // 0 turns it off.
      thumb_from_cpp.TreeModeOnly = tree_mode != 0;
      return thumb_from_cpp.CppPointer;
    }

    internal static void SetCppHooks()
    {
      // Tell C++ that if someone wants to make a Windows version of ThumbnailListImpl, it
      // should call my factory method
      UnsafeNativeMethods.RHC_Rdk_ThumbnailList_SetPlatformCallbacks(create_from_cpp_proc);
    }

    internal static ThumbnailListImpl.CREATEFROMCPPPROC create_from_cpp_proc = Windows_CreateFromCppProc;

    public HostedEtoThumbnailList(RenderContentKind kind) : base(kind)
    {
      Host = new EtoElementHost(this, null);
    }

    // Provide a parent for a custom Windows version
    public override IntPtr HolderParent
    {
      get{return Host.Handle;}
      set{SetParent(Host.Handle, value);}
    }

    HostedEtoThumbnailList Holder { get; set; }
    EtoElementHost Host { get; set; }

    public override void Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC)
    {
      // Only the rectangle is applied. For example, rect (10, 20, 300, 150) puts the host at (10,
      // 20) with size 300×150.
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
