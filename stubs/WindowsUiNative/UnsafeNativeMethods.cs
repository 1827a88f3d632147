// Stands in for the host's native window-system export table as the Windows layer calls it: no native core is here, so every function returns zero, false or an empty string and keeps no state.
using System;
using Rhino.UI.Controls.BreadCrumbUI;
using Rhino.UI.Controls.NewContentControlUI;
using Rhino.UI.Controls.ThumbnailUI;

namespace RhinoWindows.Interop
{
  static class UnsafeNativeMethods
  {
    // windows
    internal static bool IsWindow(IntPtr hwnd) { return false; }
    internal static bool DestroyWindow(IntPtr hwnd) { return false; }
    internal static IntPtr IRhinoUiWindow_GetHwnd(IntPtr pWindow) { return IntPtr.Zero; }

    // settings
    internal static void CRhinoApp_GetRhinoSchemeRegistryPath(bool currentUser, IntPtr pStringHolder) { }

    // factories of the hosted render controls
    internal static void RHC_Rdk_BreadCrumb_SetPlatformCallbacks(BreadCrumbImpl.CREATEFROMCPPPROC createFromCpp) { }
    internal static void RHC_Rdk_NewContentCtrl_SetPlatformCallbacks(NewContentCtrlImpl.CREATEFROMCPPPROC createFromCpp) { }
    internal static void RHC_Rdk_ThumbnailList_SetPlatformCallbacks(ThumbnailListImpl.CREATEFROMCPPPROC createFromCpp) { }

    // dock bars
    internal static bool RHC_DockBar_Create(Guid barId, bool visible, int dockLocation, int x, int y) { return false; }
    internal static bool RHC_DockBar_Dock(Guid barId, int dockLocation) { return false; }
    internal static bool RHC_DockBar_Float(Guid barId, int x, int y) { return false; }
    internal static bool RHC_DockBar_Show(Guid barId, bool show) { return false; }
    internal static bool RHC_DockBar_StartDrag(Guid barId, int x, int y) { return false; }
    internal static bool RHC_DockBar_ResizeFloating(Guid barId, int width, int height) { return false; }
    internal static bool RHC_DockBar_ToggleDocking(Guid barId) { return false; }
    internal static bool RHC_DockBar_Destroy(Guid barId) { return false; }
  }
}

namespace RhinoWindows.Forms
{
  static class UnsafeNativeMethods
  {
    internal static void RHC_RhSetWindowCaptionColor(IntPtr hwnd, bool active) { }
  }
}
