/*
 * Declares user32 functions together with the message, flag, handle and hit-test constants used
 * with them, plus the WINDOWPOS layout. Sequential layout keeps the WINDOWPOS fields in the native
 * order, so a pointer to the native structure can be read into it.
 */
using System;
using System.Runtime.InteropServices;

namespace RhinoSplash
{
  static class UnsafeNativeMethods
  {
    [DllImport("user32.dll")]
    public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool IsWindowEnabled(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ReleaseCapture();

    [DllImport("user32.dll")]
    public static extern IntPtr SendMessage(IntPtr hWnd, WinMsg Msg, int wParam, int lParam);
  }

  enum WinMsg
  {
    WM_WINDOWPOSCHANGING = 0x0046,
    WM_NCLBUTTONDOWN = 0x00A1
  }

  /// <summary>
  /// These flags combine with bitwise OR; for example, SWP_NOSIZE | SWP_NOMOVE is 0x0003, which
  /// keeps both size and position and changes only the z-order.
  /// </summary>
  [Flags]
  enum WindowPos
  {
    SWP_NOSIZE = 0x0001,
    SWP_NOMOVE = 0x0002,
    SWP_NOZORDER = 0x0004,
    SWP_NOREDRAW = 0x0008,
    SWP_NOACTIVATE = 0x0010
  }

  enum WindowPosInt
  {
    HWND_NOTOPMOST = -2
  }

  enum HitTest
  {
    HTCAPTION = 2
  }

  [StructLayout(LayoutKind.Sequential)]
  struct WINDOWPOS
  {
    public IntPtr hwnd;
    public IntPtr hwndInsertAfter;
    public int x;
    public int y;
    public int cx;
    public int cy;
    public int flags;
  }
}
