/*
 * Wraps one native object-manager item for managed UI code: its name, selection state, ids, icons,
 * preview, children and property values. An item is built either from a raw native pointer or from
 * a CNetObjectManagerItem. In the second case the wrapper's handle is resolved to the item
 * pointer, and the wrapper is kept so that disposing the item also deletes it. Each accessor
 * passes m_const_cpp to a native call, with strings returned through StringWrapper and property
 * values through Variant.
 */
using System;
using Rhino.Runtime.InteropWrappers;
using System.Drawing;
using Rhino.DocObjects;

namespace Rhino.Render
{
  sealed class RdkObjectManagerItem : IDisposable
  {
    /// <summary>
    /// This native item pointer is used by every call; zero means the lookup found nothing or the
    /// item has been disposed.
    /// </summary>
    IntPtr m_const_cpp = IntPtr.Zero;
    /// <summary>
    /// Set only by the wrapper-based constructor and null for items built from a raw pointer, which
    /// this class never frees.
    /// </summary>
    CNetObjectManagerItem m_CNetObjectManagerItem;
    public IntPtr CppConstPointer
    {
      get { return m_const_cpp; }
    }

    public RdkObjectManagerItem(IntPtr pItem)
    {
      m_const_cpp = pItem;
    }

    public RdkObjectManagerItem(CNetObjectManagerItem item)
    {
      m_CNetObjectManagerItem = item;
      // If the resolved pointer is zero, Dispose skips the wrapper, leaving its deletion to the
      // wrapper's own finalizer.
      m_const_cpp = UnsafeNativeMethods.RdkObjectManagerItem_FromWrapper(item.CppPointer);
    }

    ~RdkObjectManagerItem()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The wrapper is disposed only while the item pointer is non-zero, and zeroing the pointer
    /// afterwards makes repeat calls do nothing.
    /// </summary>
    void Dispose(bool bDisposing)
    {
      if (m_const_cpp != IntPtr.Zero)
      {
        if (m_CNetObjectManagerItem != null)
        {
          m_CNetObjectManagerItem.Dispose();
        }
        m_const_cpp = IntPtr.Zero;
      }
    }

    public string Name
    {
      get
      {
        var rc = new StringWrapper("");
        var str = rc.ConstPointer;
        UnsafeNativeMethods.RdkObjectManagerItem_Name(m_const_cpp, str);
        return rc.ToString();
      }
      set
      {
        var rc = new StringWrapper(value);
        var str = rc.ConstPointer;
        UnsafeNativeMethods.RdkObjectManagerItem_SetName(m_const_cpp, str);
      }
    }

    public bool IsSelectable()
    {
       return UnsafeNativeMethods.RdkObjectManagerItem_IsSelectable(m_const_cpp);
    }

    public bool Selected
    {
      get { return UnsafeNativeMethods.RdkObjectManagerItem_IsSelected(m_const_cpp); }
      set { UnsafeNativeMethods.RdkObjectManagerItem_Select(m_const_cpp, value); }
    }

    public Guid ClientId()
    {
      return UnsafeNativeMethods.RdkObjectManagerItem_ClientId(m_const_cpp);
    }

    public string InstanceId()
    {
      var rc = new StringWrapper("");
      var str = rc.ConstPointer;
      UnsafeNativeMethods.RdkObjectManagerItem_InstanceId(m_const_cpp, str);
      return rc.ToString();
    }

    public Bitmap Icon(int size)
    {
      var pBitmap = UnsafeNativeMethods.RdkObjectManagerItem_GetIcon(m_const_cpp, size, size);
      return pBitmap == IntPtr.Zero ? null : RhinoDib.ToBitmap(pBitmap, true);
    }
    /// <summary>
    /// The returned iterator owns the native child iterator and deletes it when disposed.
    /// </summary>
    public ObjectManagerItemIterator NewIterator()
    {
      var pNew = UnsafeNativeMethods.RdkObjectManagerItem_NewChildIterator(m_const_cpp);
      return new ObjectManagerItemIterator(pNew);
    }
    
    public int PropertyCount()
    {
      return UnsafeNativeMethods.RdkObjectManagerItem_PropertyCount(m_const_cpp);
    }

    /// <summary>
    /// Pairs with PropertyCount: the index picks a property, and its Guid is the key for the value,
    /// icon and info calls below.
    /// </summary>
    public Guid Property(int index)
    {
      return UnsafeNativeMethods.RdkObjectManagerItem_Property(m_const_cpp, index);
    }

    public bool SetPropertyValue(Guid uuid, Variant var)
    {
      return UnsafeNativeMethods.RdkObjectManagerItem_SetPropertyValue(m_const_cpp, uuid, var.ConstPointer());
    }

    /// <summary>
    /// The native call writes into a new Variant, which the caller then owns.
    /// </summary>
    public Variant PropertyValue(Guid uuid)
    {
      var rc = new Variant();
      UnsafeNativeMethods.RdkObjectManagerItem_PropertyValue(m_const_cpp, uuid, rc.NonConstPointer());
      return rc;
    }

    public Bitmap PropertyIcon(Guid uuid, int size)
    {
      var hbmp_icon = UnsafeNativeMethods.RdkObjectManagerItem_PropertyIcon(m_const_cpp, uuid, size, size);
      return (IntPtr.Zero == hbmp_icon) ? null : RhinoDib.ToBitmap(hbmp_icon, true);
    }

    /// <summary>
    /// Returns a new PropertyInfo that owns native memory, so the caller should dispose it.
    /// </summary>
    public PropertyInfo PropertyInfo(Guid uuid, Size size)
    {
      var prop_info = new PropertyInfo();
      UnsafeNativeMethods.RdkObjectManagerItem_PropertyInfo(m_const_cpp, uuid, prop_info.CppPointer);
      return prop_info;
    }

    public Rhino.Render.DataSources.UserInterfaceCommandArray GetCommands()
    {
      var commands = new Rhino.Render.DataSources.UserInterfaceCommandArray();
      UnsafeNativeMethods.RdkObjectManagerItem_GetContextMenu(m_const_cpp, commands.CppPointer);
      return commands;
    }

    /// <summary>
    /// Returns null when the native side gives no bitmap or the conversion fails. A bitmap already
    /// in Format32bppRgb is returned as is; any other format, such as 32bpp ARGB, is cloned over
    /// the full rectangle into Format32bppRgb and the source is disposed. Every non-null result is
    /// therefore in that format.
    /// </summary>
    public Bitmap GetPreview(Size size)
    {
      var hbmp = UnsafeNativeMethods.RdkObjectManagerItem_GetPreview(m_const_cpp, size.Width, size.Height);
      if (IntPtr.Zero == hbmp)
        return null;

      var rc = RhinoDib.ToBitmap(hbmp, true);
      if (rc == null)
        return null;

      if (System.Drawing.Imaging.PixelFormat.Format32bppRgb == rc.PixelFormat)
        return rc;

      var clone = rc.Clone(new Rectangle(0, 0, rc.Width, rc.Height), System.Drawing.Imaging.PixelFormat.Format32bppRgb);
      rc.Dispose();
      return clone;
    }
  }
}
