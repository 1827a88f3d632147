// Stands in for the host SDK's Rhino.Runtime.InteropWrappers.ArrayOfTArrayMarshal: pins a list of arrays and hands their lengths and addresses to native code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public static class ArrayOfTArrayMarshal
  {
    /// <summary>
    /// This stub ignores nullItems and throws ArgumentNullException for any null inner array,
    /// whereas the host SDK's Create uses that argument to decide how null inner arrays are
    /// handled.
    /// </summary>
    public static ArrayOfTArrayMarshal<T> Create<T>(IEnumerable<IEnumerable<T>> arrays, Utilities.NullItemsResponse nullItems) where T : struct
    {
      return new ArrayOfTArrayMarshal<T>(arrays);
    }
  }

  public sealed class ArrayOfTArrayMarshal<T> : IDisposable where T : struct
  {
    readonly List<GCHandle> m_handles = new List<GCHandle>();
    readonly IntPtr[] m_addresses;

    internal ArrayOfTArrayMarshal(IEnumerable<IEnumerable<T>> arrays)
    {
      var items = arrays.ToList();
      LengthsOfPinnedObjects = new int[items.Count];
      m_addresses = new IntPtr[items.Count];
      for (int i = 0; i < items.Count; i++)
      {
        if (items[i] == null)
        {
          Dispose();
          throw new ArgumentNullException(nameof(arrays), "An inner array is null.");
        }
        T[] array = items[i].ToArray();
        var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
        m_handles.Add(handle);
        LengthsOfPinnedObjects[i] = array.Length;
        m_addresses[i] = handle.AddrOfPinnedObject();
      }
      var addresses = GCHandle.Alloc(m_addresses, GCHandleType.Pinned);
      m_handles.Add(addresses);
      AddressesOfPinnedObjects = addresses.AddrOfPinnedObject();
    }

    public int Length { get { return LengthsOfPinnedObjects.Length; } }

    public int[] LengthsOfPinnedObjects { get; }

    public IntPtr AddressesOfPinnedObjects { get; }

    public void Dispose()
    {
      foreach (var handle in m_handles)
        handle.Free();
      m_handles.Clear();
    }
  }
}
