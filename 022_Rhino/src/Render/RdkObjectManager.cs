/*
 * Exposes a native object manager to managed code: its item count, its top-level items, an item
 * per document, clients found by id or walked with an iterator, and per-document context commands
 * and search-pattern settings. Each method forwards the stored native pointer, plus a document id
 * where one is needed, and wraps any returned native pointer in the matching managed wrapper type.
 */
using System;

using Rhino.DocObjects;
using Rhino.Runtime.InteropWrappers;
using System.Collections.Generic;

namespace Rhino.Render
{
  sealed class RdkObjectManager : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }
    public RdkObjectManager()
    {
      m_cpp = UnsafeNativeMethods.RdkObjectManager_New();
    }
    ~RdkObjectManager()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposing only zeroes the stored pointer and makes no native call.
    /// </summary>
    void Dispose(bool bDisposing)
    {
      if (m_cpp != IntPtr.Zero)
      {
        m_cpp = IntPtr.Zero;
      }
    }

    public int Count()
    {
      return UnsafeNativeMethods.RdkObjectManager_Count(m_cpp);
    }
    
    /// <summary>
    /// Appends to the caller's list without clearing it. Indexes 0 to count-1 are fetched one at a
    /// time, and any item whose pointer resolves to zero is skipped, so the list can grow by fewer
    /// than count.
    /// </summary>
    public void TopMostItems(List<RdkObjectManagerItem> aItems)
    {
      int count = UnsafeNativeMethods.RdkObjectManager_TopLevelItems_Count(m_cpp);
      for (int i = 0; i < count; i++)
      {
        var pItem = UnsafeNativeMethods.RdkObjectManager_TopLevelItems_Get(m_cpp, i);
        var item = new CNetObjectManagerItem(pItem);
        var item2 = new RdkObjectManagerItem(item);

        if (item2.CppConstPointer != IntPtr.Zero)
        {
          aItems.Add(item2);
        }
      }
    }

    /// <summary>
    /// Unlike TopMostItems, this returns the wrapper even when the resolved pointer is zero, so
    /// callers check CppConstPointer.
    /// </summary>
    public RdkObjectManagerItem GetDocument(uint doc_id)
    {
      var pItem = UnsafeNativeMethods.RdkObjectManager_GetDocument(m_cpp, doc_id);
      var item = new CNetObjectManagerItem(pItem);
      return new RdkObjectManagerItem(item);
    }

    public RdkObjectManagerClient FindClient(Guid uuid)
    {
      var client = UnsafeNativeMethods.RdkObjectManager_FindClient(m_cpp, uuid);
      return new RdkObjectManagerClient(client);
    }

    public ObjectManagerIterator NewIterator()
    {
      var pObjectManagerIterator = UnsafeNativeMethods.RdkObjectManager_NewClientIterator(m_cpp);
      return new ObjectManagerIterator(pObjectManagerIterator);
    }
    
    /// <summary>
    /// The native call fills a freshly created command array, which the caller receives.
    /// </summary>
    public Rhino.Render.DataSources.UserInterfaceCommandArray GetCommands(uint doc_id)
    {
      var commands = new Rhino.Render.DataSources.UserInterfaceCommandArray();
      UnsafeNativeMethods.RdkObjectManager_GetContextMenu(m_cpp, doc_id, commands.CppPointer);
      return commands;
    }

    /// <summary>
    /// The native call writes the pattern into the empty wrapper, and that text is returned.
    /// </summary>
    public string GetSearchPattern(uint doc_id)
    {
      var rc = new StringWrapper("");
      var pConstChar = rc.NonConstPointer;
      UnsafeNativeMethods.RdkObjectManager_GetSearchPattern(m_cpp, doc_id, pConstChar);
      return rc.ToString();
    }

    public void SetSearchPattern(uint doc_id, string s)
    {
      UnsafeNativeMethods.RdkObjectManager_SetSearchPattern(m_cpp, doc_id, s);
    }

    public bool UseSearchPattern(uint doc_id)
    {
      return UnsafeNativeMethods.RdkObjectManager_UseSearchPattern(m_cpp, doc_id);
    }
  }
}
