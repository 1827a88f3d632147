/*
 * Relays native object-manager events (item added, deleted and changed, and data changed) to
 * managed subscribers through static events. The first subscriber to an event stores a static
 * delegate and hands it to the native listener; when the last subscriber leaves, null is passed to
 * the native side and the delegate is dropped. Native callbacks land in the static On* methods,
 * which wrap the document serial number and item pointer in ObjectManagerItemEventArgs and invoke
 * the handler list. Exceptions are reported through HostUtils instead of reaching native code.
 * Register and Unregister switch the native listener on and off, and one lock serializes every add
 * and remove.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rhino.Runtime;

namespace Rhino.Render
{
  class RdkObjectManagerListenerDelegate : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// When memberName is omitted, CallerMemberName fills it with the calling member's name.
    /// Nothing is raised while there are no subscribers.
    /// </summary>
    public void OnPropertyChanged(object sender, [CallerMemberName] string memberName = null)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(sender, new PropertyChangedEventArgs(memberName));
      }
    }

    public RdkObjectManagerListenerDelegate()
    {
    }
  }

  /// <summary>
  /// Item is null for DataChanged, which carries only the document serial number.
  /// </summary>
  class ObjectManagerItemEventArgs : EventArgs
  {
    private readonly RdkObjectManagerItem m_item;

    public ObjectManagerItemEventArgs(uint docSerialNumber, RdkObjectManagerItem item)
    {
      DocumentSerialNumber = docSerialNumber;
      m_item = item;
    }

    public uint DocumentSerialNumber { get; }

    public RdkObjectManagerItem Item
    {
      get { return m_item; }
    }
  }

  sealed class RdkObjectManagerListener
  {
    public RdkObjectManagerListener()
    {
    }

    // callback used to actually forwarding event to all subscribers.
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OBJMGR_DATACHANGED_CALLBACK(uint docSerialNumber);
    /// <summary>
    /// Cdecl must match the native caller's convention. Each item callback receives the document
    /// serial number and a raw native item pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OBJMGR_ITEMADDED_CALLBACK(uint docSerialNumber, IntPtr pRdkObjectManagerItem);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OBJMGR_ITEMCHANGED_CALLBACK(uint docSerialNumber, IntPtr pRdkObjectManagerItem);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OBJMGR_ITEMDELETED_CALLBACK(uint docSerialNumber, IntPtr pRdkObjectManagerItem);

#pragma warning disable 0067 //warning CS0067 - these events follow the standard path of subscriptions so are probably fine
    // field to hold callbacks
    internal static OBJMGR_ITEMADDED_CALLBACK g_on_item_added_callback = null;
    internal static OBJMGR_ITEMDELETED_CALLBACK g_on_item_deleted_callback = null;
    /// <summary>
    /// Static fields keep each marshaled delegate reachable, so the garbage collector cannot
    /// reclaim it while native code still holds its function pointer.
    /// </summary>
    private static OBJMGR_ITEMCHANGED_CALLBACK g_on_item_changed_callback = null;
    private static OBJMGR_DATACHANGED_CALLBACK g_on_data_changed_callback = null;
    /// <summary>
    /// Serializes every add and remove, so installing or clearing a native callback and changing
    /// the handler list happen as one step.
    /// </summary>
    private static readonly object g_event_lock = new object();
#pragma warning restore 0067

    internal static void Register()
    {
      UnsafeNativeMethods.CRhRdkObjectManagerEventListener_Register();
    }

    internal static void Unregister()
    {
      UnsafeNativeMethods.CRhRdkObjectManagerEventListener_Unregister();
    }

    /// <summary>
    /// Handler lists for the four events. A null list means no subscribers, which is the signal to
    /// install or clear the matching native callback.
    /// </summary>
    internal static EventHandler<ObjectManagerItemEventArgs> m_item_added;
    internal static EventHandler<ObjectManagerItemEventArgs> m_item_deleted;
    internal static EventHandler<ObjectManagerItemEventArgs> m_item_changed;
    internal static EventHandler<ObjectManagerItemEventArgs> m_data_changed;

    /// <summary>
    /// The item is wrapped from the raw pointer, so the wrapper never frees native memory.
    /// Exceptions are caught and reported because they must not unwind into the native caller.
    /// </summary>
    static void OnItemAdded(uint docSerialNumber, IntPtr pObjectManagerItem)
    {
      if (null != g_on_item_added_callback)
      {
        try
        {
          m_item_added(null, new ObjectManagerItemEventArgs(docSerialNumber, new RdkObjectManagerItem(pObjectManagerItem)));
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
    }
    static void OnItemDeleted(uint docSerialNumber, IntPtr pObjectManagerItem)
    {
      if (null != g_on_item_deleted_callback)
      {
        try
        {
          m_item_deleted(null, new ObjectManagerItemEventArgs(docSerialNumber, new RdkObjectManagerItem(pObjectManagerItem)));
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
    }
    static void OnItemChanged(uint docSerialNumber, IntPtr pObjectManagerItem)
    {
      if (null != g_on_item_changed_callback)
      {
        try
        {
          m_item_changed(null, new ObjectManagerItemEventArgs(docSerialNumber, new RdkObjectManagerItem(pObjectManagerItem)));
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
    }
    static void OnDataChanged(uint docSerialNumber)
    {
      if (null != g_on_data_changed_callback)
      {
        try
        {
          m_data_changed(null, new ObjectManagerItemEventArgs(docSerialNumber, null));
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
    }

    /// <summary>
    /// The native callback is installed only when the list goes from no subscribers to one.
    /// </summary>
    public static event EventHandler<ObjectManagerItemEventArgs> ItemAdded
    {
      add
      {
        lock (g_event_lock)
        {
          if (m_item_added == null)
          {
            g_on_item_added_callback = OnItemAdded;
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetAddItemEventCallback(g_on_item_added_callback);
          }
          // Removing before adding keeps a handler from being registered twice: adding handler h
          // twice still leaves one copy of h, invoked once per event.
          m_item_added -= value;
          m_item_added += value;
        }
      }
      // When the last handler leaves, the native side is cleared before the delegate field is
      // nulled, so native code never holds a pointer to a dropped delegate.
      remove
      {
        lock (g_event_lock)
        {
          m_item_added -= value;
          if (m_item_added == null)
          {
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetAddItemEventCallback(null);
            g_on_item_added_callback = null;
          }
        }
      }
    }

    /// <summary>
    /// Same subscription pattern as ItemAdded, applied to deletion callbacks.
    /// </summary>
    public static event EventHandler<ObjectManagerItemEventArgs> ItemDeleted
    {
      add
      {
        lock (g_event_lock)
        {
          if (m_item_deleted == null)
          {
            g_on_item_deleted_callback = OnItemDeleted;
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetDeleteItemEventCallback(g_on_item_deleted_callback);
          }
          m_item_deleted -= value;
          m_item_deleted += value;
        }
      }
      remove
      {
        lock (g_event_lock)
        {
          m_item_deleted -= value;
          if (m_item_deleted == null)
          {
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetDeleteItemEventCallback(null);
            g_on_item_deleted_callback = null;
          }
        }
      }
    }

    /// <summary>
    /// Same subscription pattern as ItemAdded, applied to change callbacks.
    /// </summary>
    public static event EventHandler<ObjectManagerItemEventArgs> ItemChanged
    {
      add
      {
        lock (g_event_lock)
        {
          if (m_item_changed == null)
          {
            g_on_item_changed_callback = OnItemChanged;
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetChangeItemEventCallback(g_on_item_changed_callback);
          }
          m_item_changed -= value;
          m_item_changed += value;
        }
      }
      remove
      {
        lock (g_event_lock)
        {
          m_item_changed -= value;
          if (m_item_changed == null)
          {
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetChangeItemEventCallback(null);
            g_on_item_changed_callback = null;
          }
        }
      }
    }

    /// <summary>
    /// Same subscription pattern, but these handlers always get a null Item.
    /// </summary>
    public static event EventHandler<ObjectManagerItemEventArgs> DataChanged
    {
      add
      {
        lock (g_event_lock)
        {
          if (m_data_changed == null)
          {
            g_on_data_changed_callback = OnDataChanged;
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetChangeDataEventCallback(g_on_data_changed_callback);
          }
          m_data_changed -= value;
          m_data_changed += value;
        }
      }
      remove
      {
        lock (g_event_lock)
        {
          m_data_changed -= value;
          if (m_data_changed == null)
          {
            UnsafeNativeMethods.CRhRdkObjectManagerEventListener_SetChangeDataEventCallback(null);
            g_on_data_changed_callback = null;
          }
        }
      }
    }
  }
}
