using System;
using System.Windows.Forms;

namespace RhinoWindows.Forms
{
  public static class WindowsInterop
  {
    /// <summary>
    /// A Win32 window object for an owner: an IWin32Window as it is, a nonzero window handle, or an
    /// Eto control's native handle; null for anything else, including null and a zero handle.
    /// </summary>
    public static IWin32Window ObjectAsIWin32Window(object obj)
    {
      switch (obj)
      {
        case IWin32Window window:
          return window;
        case IntPtr handle:
          return handle == IntPtr.Zero ? null : new HandleWindow(handle);
        case Eto.Forms.Control control:
          return ObjectAsIWin32Window(control.NativeHandle);
      }
      return null;
    }

    class HandleWindow : IWin32Window
    {
      public HandleWindow(IntPtr handle)
      {
        Handle = handle;
      }

      public IntPtr Handle { get; }
    }
  }
}
