/*
 * Declares the platform calls: one Win32 metric query from user32 and three registration calls
 * into rhcommon_c. The registration calls hand managed ToolBarHooks delegates to native code so
 * that native code can call back into .NET.
 */
namespace Rhino.UI.Toolbars
{
  internal class ToolbarsUnsafeNativeMethods
  {
    /// <summary>
    /// Returns the system metric chosen by index, or zero when the index is not recognized.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    internal static extern int GetSystemMetrics(int index);

    /// <summary>
    /// The Cdecl setting must match the native export's calling convention, or the stack is left
    /// unbalanced after each call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("rhcommon_c", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal static extern void CRhCmnToolBarsCallbacks_SetHooks(ToolBarHooks.ExportBlockOverwriteWarningCallback exportWarningHook);

    /// <summary>
    /// Native code keeps only function pointers made from these delegates, so callers must hold the
    /// delegate objects alive while native code may call them.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("rhcommon_c", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal static extern void CRhCmnToolBarsCallbacks_SetMenuHooks(
      ToolBarHooks.OnMenuWmCommandCallback menuWmCommand,
      ToolBarHooks.GetMenuItemMessageCallback getMenuItemMessageString,
      ToolBarHooks.WmInitMenuPopUpCallback wmInitMenuPopUp,
      ToolBarHooks.PlugInFromMenuItemCallback plugInFromMenuItem);

    /// <summary>
    /// Delegates are matched to native parameters by position only, so this order must follow the
    /// native signature exactly.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("rhcommon_c", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    internal static extern void CRhCmnToolBarsCallbacks_SetRhinoUiFileHooks(
      ToolBarHooks.RhinoUiFileIntCallback intCallback,
      ToolBarHooks.RhinoUiFileGuidCallback guidCallback,
      ToolBarHooks.RhinoUiFileVoidCallback  voidCallback,
      ToolBarHooks.RhinoUiFileSizeCallback sizeCallback,
      ToolBarHooks.RhinoUiFileBitmapSizesCallback sizesCallback,
      ToolBarHooks.RhinoUiPopUpToolBarCallback popUpToolbarCallback,
      ToolBarHooks.RhinoUiLoadRuiFilesCallback loadRuiFilesCallback,
      ToolBarHooks.RhinoUiOnLoadPlugInCallback onLoadPlugInCallback,
      ToolBarHooks.RhinoUiConvertToolBarFilesCallback convertCallback,
      ToolBarHooks.RhinoUiFileGetBitmapHandleCallback getBitmapHandle,
      ToolBarHooks.RhinoUiFileRegisterModifiedCallback registerModifiedCallback,
      ToolBarHooks.RhinoUiFileUintCallback showCommandDockSiteCallback);
  }
}
