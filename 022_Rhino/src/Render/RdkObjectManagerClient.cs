/*
 * Wraps native object-manager clients and the iterators that walk clients or items. A client,
 * found by id or returned by ObjectManagerIterator.Next, answers per-document queries: item lookup
 * by string id, root item, visibility, context commands and icons, plus its own name and Guid.
 * Item results are wrapped in CNetObjectManagerItem and RdkObjectManagerItem, and a zero resolved
 * pointer becomes null, so searches and iteration end on null. Disposing any wrapper here only
 * clears its stored pointer and makes no native call.
 */
using System;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Runtime.InteropWrappers;

namespace Rhino.Render
{
  /// <summary>
  /// Holds a single Guid that stays Guid.Empty until assigned.
  /// </summary>
  class ObjectManagerItemID
  {
    public System.Guid ID = System.Guid.Empty;
  }

  sealed class ObjectManagerIterator : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }

    public ObjectManagerIterator(IntPtr pObjectManagerIterator)
    {
      m_cpp = pObjectManagerIterator;
    }
    ~ObjectManagerIterator()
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
        m_cpp = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Wraps each native client pointer and returns null once that pointer is zero, so callers loop
    /// until null.
    /// </summary>
    public RdkObjectManagerClient Next()
    {
      var pClient = UnsafeNativeMethods.RdkObjectManagerClientIterator_Next(m_cpp);
      var rc = new RdkObjectManagerClient(pClient);

      return rc.CppPointer == IntPtr.Zero ? null : rc;
    }
  }

  sealed class RdkObjectManagerClient : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }
    public RdkObjectManagerClient(IntPtr pObjectManagerClient)
    {
      m_cpp = pObjectManagerClient;
    }
    ~RdkObjectManagerClient()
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
        m_cpp = IntPtr.Zero;
      }
    }
    
    /// <summary>
    /// The string id is passed to the native side through a StringWrapper. A lookup that finds
    /// nothing gives null rather than a wrapper with a zero pointer.
    /// </summary>
    public RdkObjectManagerItem FindItem(uint doc_id, string id)
    {
      var val = new StringWrapper(id);
      var cpp_id = val.ConstPointer;

      var item = UnsafeNativeMethods.RdkObjectManagerClient_FindItem(m_cpp, doc_id, cpp_id);
      
      var rdk = new RdkObjectManagerItem(new CNetObjectManagerItem(item));
      return rdk.CppConstPointer == IntPtr.Zero ? null : rdk;
    }

    /// <summary>
    /// Same null rule as FindItem: no root item for the document gives null.
    /// </summary>
    public RdkObjectManagerItem RootItem(uint doc_id)
    {
      var item = UnsafeNativeMethods.RdkObjectManagerClient_RootItem(m_cpp, doc_id);
      var rdk = new RdkObjectManagerItem(new CNetObjectManagerItem(item));
      return rdk.CppConstPointer == IntPtr.Zero ? null : rdk;
    }

    public string Name()
    {
      var rc = new StringWrapper("");
      var str = rc.ConstPointer;
      UnsafeNativeMethods.RdkObjectManagerClient_Name(m_cpp, str);
      return rc.ToString();
    }

    public Guid Id()
    {
      return UnsafeNativeMethods.RdkObjectManagerClient_Id(m_cpp);
    }

    /// <summary>
    /// Visibility is set per document, and IsHidden reads it back for the same document id.
    /// </summary>
    public void Show(uint doc_id, bool enable)
    {
      UnsafeNativeMethods.RdkObjectManagerClient_Show(m_cpp, doc_id, enable);
    }

    public bool IsHidden(uint doc_id)
    {
      return UnsafeNativeMethods.RdkObjectManagerClient_IsHidden(m_cpp, doc_id);
    }

    public Rhino.Render.DataSources.UserInterfaceCommandArray GetCommands(uint doc_id)
    {
      var commands = new Rhino.Render.DataSources.UserInterfaceCommandArray();
      UnsafeNativeMethods.RdkObjectManagerClient_GetContextMenu(m_cpp, doc_id, commands.CppPointer);
      return commands;
    }
    
    public void FinalizeSelectionChangeOfItems(uint doc_id)
    {
      UnsafeNativeMethods.RdkObjectManagerClient_FinalizeSelectionChangeOfItems(m_cpp, doc_id);
    }

    /// <summary>
    /// Asks for a square icon, size by size, for example 32 by 32. A zero native bitmap gives null;
    /// otherwise the bitmap is converted through RhinoDib.ToBitmap.
    /// </summary>
    public Bitmap Icon(uint doc_id, int size)
    {
      var pBitmap = UnsafeNativeMethods.RdkObjectManagerClient_GetIcon(m_cpp, doc_id, size, size);
      return pBitmap == System.IntPtr.Zero ? null : Runtime.InteropWrappers.RhinoDib.ToBitmap(pBitmap, true);
    }
  }

  sealed class ObjectManagerClientIterator : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }

    public ObjectManagerClientIterator(IntPtr pObjectManagerClientIterator)
    {
      m_cpp = pObjectManagerClientIterator;
    }
    ~ObjectManagerClientIterator()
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
        m_cpp = IntPtr.Zero;
      }
    }
    
    /// <summary>
    /// Follows the same pattern as ObjectManagerIterator.Next but yields items: each native pointer
    /// is wrapped, and null is returned when it resolves to zero.
    /// </summary>
    public RdkObjectManagerItem Next()
    {
      var pItem = UnsafeNativeMethods.RdkObjectManagerClientIterator_Next(m_cpp);
      var rdk = new RdkObjectManagerItem(new CNetObjectManagerItem(pItem));
      return rdk.CppConstPointer == IntPtr.Zero ? null : rdk;
    }
  }
}
