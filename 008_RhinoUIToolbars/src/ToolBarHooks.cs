namespace Rhino.UI.Toolbars
{
  /// <summary>
  /// Signatures of the managed callbacks handed to the native toolbar table. Flags go across as int
  /// (0 or 1), strings as wide-character pointers, and ids as Guid values.
  /// </summary>
  internal static class ToolBarHooks
  {
    /// <summary>Asks whether exporting over an existing block file may go on; returns 1 to overwrite.</summary>
    internal delegate int ExportBlockOverwriteWarningCallback([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string fileName);

    /// <summary>Runs the command of a clicked menu item; returns 1 when it was handled.</summary>
    internal delegate int OnMenuWmCommandCallback(System.IntPtr hMenu, uint menuItemId);

    /// <summary>Writes the status-bar message of a menu item into the native string.</summary>
    internal delegate void GetMenuItemMessageCallback(System.IntPtr hMenu, uint menuItemId, System.IntPtr pString);

    /// <summary>Lets the managed side update a menu before it pops up.</summary>
    internal delegate void WmInitMenuPopUpCallback(System.IntPtr hMenu, uint index, int isWindowMenu);

    /// <summary>Returns the id of the plug-in that owns a menu item, or Guid.Empty.</summary>
    internal delegate System.Guid PlugInFromMenuItemCallback(System.IntPtr hMenu, uint menuItemId);

    /// <summary>Returns an int value of a toolbar file; which selects the value.</summary>
    internal delegate int RhinoUiFileIntCallback(System.Guid fileId, int which);

    /// <summary>Returns a Guid value of a toolbar file; which selects the value.</summary>
    internal delegate System.Guid RhinoUiFileGuidCallback(System.Guid fileId, int which);

    /// <summary>Runs an action on a toolbar file; which selects the action.</summary>
    internal delegate void RhinoUiFileVoidCallback(System.Guid fileId, int which);

    /// <summary>Returns a size of a toolbar file; which selects the size.</summary>
    internal delegate void RhinoUiFileSizeCallback(System.Guid fileId, int which, out int width, out int height);

    /// <summary>Returns the small and large bitmap sizes of a toolbar file.</summary>
    internal delegate void RhinoUiFileBitmapSizesCallback(System.Guid fileId, out int smallSize, out int largeSize);

    /// <summary>Pops a toolbar up at a screen point; returns 1 when it was shown.</summary>
    internal delegate int RhinoUiPopUpToolBarCallback(System.Guid fileId, System.Guid toolBarId, int screenX, int screenY);

    /// <summary>Loads the toolbar files.</summary>
    internal delegate void RhinoUiLoadRuiFilesCallback();

    /// <summary>Tells the managed side a plug-in was loaded, so its toolbar file can be loaded.</summary>
    internal delegate void RhinoUiOnLoadPlugInCallback(System.Guid plugInId);

    /// <summary>Converts toolbar files of the older format.</summary>
    internal delegate void RhinoUiConvertToolBarFilesCallback();

    /// <summary>Returns the bitmap handle of a toolbar item at the given size, or IntPtr.Zero.</summary>
    internal delegate System.IntPtr RhinoUiFileGetBitmapHandleCallback(System.Guid fileId, System.Guid itemId, int size);

    /// <summary>Marks a toolbar file as modified.</summary>
    internal delegate void RhinoUiFileRegisterModifiedCallback(System.Guid fileId);

    /// <summary>Hands the managed side a uint value (the native table passes the command dock site through it).</summary>
    internal delegate void RhinoUiFileUintCallback(uint value);
  }
}
