/*
 * Defines the breadcrumb control contract and a wrapper that forwards window operations to a
 * native object through a stored pointer. IBreadCrumb combines the rebuild and colour methods of
 * IRhRdkBreadcrumbCtrl with the window, native-backing and disposal contracts. NativeBreadCrumb is
 * built from an existing native pointer. Each of its window properties calls an
 * UnsafeNativeMethods function with that pointer as the first argument. The view model is held
 * only on the managed side and is assigned from outside.
 */
using System;
using System.Drawing;

namespace Rhino.UI.Controls.BreadCrumbUI
{
  interface IBreadCrumb : IRhRdkBreadcrumbCtrl, IWindow, IHasCppImplementation, IDisposable
  {
    int Height { get; }

    bool Hidden { get; }

    Color BackgroundColor { get; set; }

    RdkBreadCrumbViewModel ViewModel { get; }

    void ViewModelActivated();
  }

  interface IRhRdkBreadcrumbCtrl
  {
    void Rebuild();

    Color TextColor();
    void SetTextColor(Color c);

    Color GrayTextColor();
    void SetGrayTextColor(Color c);

    Color TopHotColor();
    void SetTopHotColor(Color c);

    Color BottomHotColor();
    void SetBottomHotColor(Color c);

    Color BorderColor();
    void SetBorderColor(Color c);
  }

  internal sealed class NativeBreadCrumb : IBreadCrumb
  {
    /// <summary>
    /// Set by the constructor; every native call in this class targets this address.
    /// </summary>
    internal IntPtr m_p_cpp = IntPtr.Zero;
    RdkBreadCrumbViewModel m_viewmodel;

    public void Dispose()
    { }

    /// <summary>
    /// The rectangle goes through as its four edges rather than as origin and size, so a rect at
    /// (10,20) sized 100x50 is passed as 10, 20, 110, 70.
    /// </summary>
    public void Move(Rectangle rect, bool bRepaint, bool bRepaintNC)
    {
      UnsafeNativeMethods.IRhinoUiWindow_Move(CppPointer, rect.Left, rect.Top, rect.Right, rect.Bottom, bRepaint, bRepaintNC);
    }

    public bool Created
    {
      get { return UnsafeNativeMethods.IRhinoUiWindow_IsCreated(CppPointer);  }
    }

    public bool Shown
    {
      get { return UnsafeNativeMethods.IRhinoUiWindow_IsShown(CppPointer);  }
      set { UnsafeNativeMethods.IRhinoUiWindow_Show(CppPointer, value); }
    }

    public bool Enabled
    {
      get { return UnsafeNativeMethods.IRhinoUiWindow_IsEnabled(CppPointer); }
      set { UnsafeNativeMethods.IRhinoUiWindow_Enable(CppPointer, value); }
    }

    /// <summary>
    /// Queries the native caption twice into separate holders, once with true and once with false,
    /// and pairs the two strings in that order. ToString copies each string out before the using
    /// blocks dispose the holders.
    /// </summary>
    public LocalizeStringPair Caption
    {
      get 
      {
        using (Runtime.InteropWrappers.StringHolder sh = new Runtime.InteropWrappers.StringHolder())
        {
          using (Runtime.InteropWrappers.StringHolder sh_locale = new Runtime.InteropWrappers.StringHolder())
          {
            IntPtr ptr_string = sh.NonConstPointer();
            UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, ptr_string, true);

            IntPtr ptr_locale_string = sh_locale.NonConstPointer();
            UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, ptr_locale_string, false);

            return new LocalizeStringPair(sh.ToString(), sh_locale.ToString());
          }
        } 
      }
    }

    public IntPtr Parent
    {
      get { return CppPointer; }
      set { UnsafeNativeMethods.IRhinoUiWindow_SetParent(CppPointer, value); }
    }

    public NativeBreadCrumb(IntPtr native_ptr)
    {
      m_p_cpp = native_ptr;
    }

		public IntPtr Window
    {
      get
      {
        return UnsafeNativeMethods.IRhinoUiWindow_GetWindow(CppPointer);
      }
    }

    /// <summary>
    /// The public property has only a setter; the colour reaches the native holder as the packed
    /// 32-bit ARGB value from Color.ToArgb.
    /// </summary>
    public Color BackgroundColor
    {
      set {  UnsafeNativeMethods.IRhinoUiHolder_SetBackgroundColor(m_p_cpp, value.ToArgb());  }
    }

    /// <summary>
    /// Only the top margin is read and written here, chosen by casting WINDOW_EDGE.TOP to the int
    /// the native call expects.
    /// </summary>
    public int TopMargin
    {
      get { return UnsafeNativeMethods.IRhinoUiHolder_GetMargin(m_p_cpp, (int)WINDOW_EDGE.TOP); }
      set { UnsafeNativeMethods.IRhinoUiHolder_SetMargin(m_p_cpp, (int)WINDOW_EDGE.TOP, value); }
    }

    /// <summary>
    /// Fixed at 100 whatever the native window's actual size.
    /// </summary>
    public int Height
    {
      get { return 100; }
    }

    /// <summary>
    /// Always reports visible; the native shown state is read through Shown instead.
    /// </summary>
    public bool Hidden
    {
      get { return false; }
    }

    /// <summary>
    /// Kept on the managed side only; nothing in this class passes it to the native control.
    /// </summary>
    public RdkBreadCrumbViewModel ViewModel 
    {
      get { return m_viewmodel;  }
      set { m_viewmodel = value; } 
    }

    public void ViewModelActivated()
    {

    }

    public void Rebuild()
    {
      throw new NotImplementedException();
    }

    public Color TextColor()
    {
      throw new NotImplementedException();
    }

    public void SetTextColor(Color c)
    {
      throw new NotImplementedException();
    }

    public Color GrayTextColor()
    {
      throw new NotImplementedException();
    }

    public void SetGrayTextColor(Color c)
    {
      throw new NotImplementedException();
    }

    public Color TopHotColor()
    {
      throw new NotImplementedException();
    }

    public void SetTopHotColor(Color c)
    {
      throw new NotImplementedException();
    }

    public Color BottomHotColor()
    {
      throw new NotImplementedException();
    }

    public void SetBottomHotColor(Color c)
    {
      throw new NotImplementedException();
    }

    public Color BorderColor()
    {
      throw new NotImplementedException();
    }

    public void SetBorderColor(Color c)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Exposes the stored pointer for IHasCppImplementation; the Parent getter returns this same
    /// value.
    /// </summary>
    public IntPtr CppPointer
    {
      get { return m_p_cpp; }
    }
    
    Color IBreadCrumb.BackgroundColor
    {
      get
      {
        throw new NotImplementedException();
      }
      set
      {
        throw new NotImplementedException();
      }
    }
  }
}
