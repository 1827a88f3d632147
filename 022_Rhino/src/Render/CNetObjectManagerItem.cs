/*
 * Wraps native object-manager handles in disposable managed classes: an item wrapper, a
 * property-info record and an iterator over an item's children. Each class holds one native
 * pointer, exposes it through CppPointer, and frees it with a native delete call from Dispose or
 * the finalizer. The field is then zeroed, so a second Dispose does nothing. PropertyInfo creates
 * its own native object, which native getters fill through output string and Variant wrappers. The
 * child iterator hands back RdkObjectManagerItem objects built on the item wrapper and returns
 * null once the native side runs out.
 */
using System;
using Rhino.Runtime.InteropWrappers;

namespace Rhino.Render
{
  sealed class CNetObjectManagerItem : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }

    /// <summary>
    /// Takes ownership of the pointer, so disposing this wrapper deletes the native item.
    /// </summary>
    public CNetObjectManagerItem(IntPtr pCNetObjectManagerItemm)
    {
      m_cpp = pCNetObjectManagerItemm;
    }
    ~CNetObjectManagerItem()
    {
      // The finalizer also deletes the native item, so an undisposed wrapper still frees it when
      // collected.
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    void Dispose(bool bDisposing)
    {
      if (m_cpp != IntPtr.Zero)
      {
        UnsafeNativeMethods.CNetObjectManagerItem_Delete(m_cpp);
        m_cpp = IntPtr.Zero;
      }
    }
  }

  sealed class PropertyInfo : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }

    public PropertyInfo()
    {
      m_cpp = UnsafeNativeMethods.PropertyInfo_New();
    }
    ~PropertyInfo()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    void Dispose(bool bDisposing)
    {
      if (m_cpp != IntPtr.Zero)
      {
        UnsafeNativeMethods.PropertyInfo_Delete(m_cpp);
        m_cpp = IntPtr.Zero;
      }
    }

    public string Name()
    {
      // The native call fills an empty string wrapper, and its text is copied out before the
      // wrapper goes out of scope.
      var rc = new StringWrapper("");
      var str = rc.ConstPointer;
      UnsafeNativeMethods.PropertyInfo_Name(m_cpp, str);
      return rc.ToString();
    }

    public string Description()
    {
      var rc = new StringWrapper("");
      var str = rc.ConstPointer;
      UnsafeNativeMethods.PropertyInfo_Description(m_cpp, str);
      return rc.ToString();
    }

    /// <summary>
    /// The native call writes into a new Variant, which the caller then owns.
    /// </summary>
    public Variant Value()
    {
      var rc = new Variant();
      UnsafeNativeMethods.PropertyInfo_Value(m_cpp, rc.NonConstPointer());
      return rc;

    }

    public bool Visible()
    {
      return UnsafeNativeMethods.PropertyInfo_Visible(m_cpp);
    }

      public enum UiHints : uint
      {
          None = 0,
          ColorIsMaterial = 1
      }

      /// <summary>
      /// Any native hint other than ColorIsMaterial maps to None, including values this enum does
      /// not list.
      /// </summary>
      public PropertyInfo.UiHints UiHint() {
      
          var val = UnsafeNativeMethods.PropertyInfo_UiHint(m_cpp);
          if (UnsafeNativeMethods.RdkObjMgrPropertyInfoUiHint.ColorIsMaterial == val)
              return PropertyInfo.UiHints.ColorIsMaterial;

          return PropertyInfo.UiHints.None;
      }

    public bool Disabled()
    {
      return UnsafeNativeMethods.PropertyInfo_Disabled(m_cpp);
    }
  }

  sealed class ObjectManagerItemIterator : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }

    public ObjectManagerItemIterator(IntPtr pObjectManagerItemIterator)
    {
      m_cpp = pObjectManagerItemIterator;
    }
    ~ObjectManagerItemIterator()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    void Dispose(bool bDisposing)
    {
      if (m_cpp != IntPtr.Zero)
      {
        UnsafeNativeMethods.RdkObjectManagerItem_DeleteChildIterator(m_cpp);
        m_cpp = IntPtr.Zero;
      }
    }
    
    /// <summary>
    /// Each call advances the native iterator. The raw item is wrapped and resolved through
    /// RdkObjectManagerItem, and a zero result ends iteration by returning null, so callers loop
    /// until they get null.
    /// </summary>
    public RdkObjectManagerItem Next()
    {
      var pItem = UnsafeNativeMethods.RdkObjectManagerItemChildIterator_Next(m_cpp);
      var rdk = new RdkObjectManagerItem(new CNetObjectManagerItem(pItem));
      return rdk.CppConstPointer == IntPtr.Zero ? null : rdk;
    }
  }
}
