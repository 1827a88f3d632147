using System;
using System.Collections.Generic;

namespace Rhino.Render.CustomRenderMeshes
{
  /// <summary>
  /// Holds two native shared pointers, one to a mesh and one to a cache handle, and releases both
  /// together.
  /// </summary>
  public class SharedMesh : IDisposable
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    public SharedMesh(Geometry.Mesh mesh)
    {
      m_shared_ptr_to_mesh = UnsafeNativeMethods.Rdk_SharedMesh_SetMesh(mesh.ConstPointer());
      m_shared_ptr_to_cache_handle = UnsafeNativeMethods.Rdk_SharedMesh_NewCacheHandle();

      // Keeps the mesh reachable until native code has taken its pointer, so finalization cannot
      // free it during the call.
      GC.KeepAlive(mesh);
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    internal SharedMesh(IntPtr shared_ptr_to_mesh, IntPtr shared_ptr_to_cache_handle)
    {
      m_shared_ptr_to_mesh = shared_ptr_to_mesh;
      m_shared_ptr_to_cache_handle = shared_ptr_to_cache_handle;
    }

    /// <summary>
    /// Class constructor. You can use this to merge many meshes into a single mesh for optimum performance.
    /// </summary>
    /// <param name="meshes">A sequence of meshes that should be merged.</param>
    public SharedMesh(IEnumerable<Geometry.Mesh> meshes)
    {
      // The pointer array is released after merging. The merged mesh stays referenced through the
      // shared pointer.
      using (var arr = new Runtime.InteropWrappers.SimpleArrayGeometryPointer(meshes))
      {
        m_shared_ptr_to_mesh = UnsafeNativeMethods.Rdk_IRenderMeshes_MergeMeshes(arr.ConstPointer());
        m_shared_ptr_to_cache_handle = UnsafeNativeMethods.Rdk_SharedMesh_NewCacheHandle();

        GC.KeepAlive(meshes);
      }
    }

    /// <summary>
    /// Class destructor.
    /// </summary>
    ~SharedMesh()
    {
      Dispose(false);
    }

    /// <summary>
    /// Every instance gets a new id at construction, including instances built by the internal
    /// constructor.
    /// </summary>
    internal Guid m_cache_handle_id = Guid.NewGuid();

    internal IntPtr m_shared_ptr_to_mesh;
    internal IntPtr m_shared_ptr_to_cache_handle;

    /// <summary>
    /// Retrieves the mesh.
    /// </summary>
    public Geometry.Mesh Mesh
    {
      // Each read creates a new Mesh wrapper around the native mesh.
      get { return new Geometry.Mesh(UnsafeNativeMethods.Rdk_SharedMesh_GetMesh(m_shared_ptr_to_mesh), null); }
    }

    private bool m_disposed = false;

    /// <summary>
    /// Destroys native memory that was sub-allocated for this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases the unmanaged resources used by this class and destroys and disposes any sub-allocated memory for set members.
    /// </summary>
    /// <param name="isDisposing"></param>
    /// <since>6.6</since>
    protected virtual void Dispose(bool isDisposing)
    {
      // This guard makes repeated Dispose calls do nothing, so each native pointer is released
      // only once.
      if (m_disposed)
        return;

      UnsafeNativeMethods.Rdk_IRenderMeshes_DeleteSharedPointerToMesh(m_shared_ptr_to_mesh);
      m_shared_ptr_to_mesh = IntPtr.Zero;

      UnsafeNativeMethods.Rdk_IRenderMeshes_DeleteSharedPointerToCacheHandle(m_shared_ptr_to_cache_handle);
      m_shared_ptr_to_cache_handle = IntPtr.Zero;

      m_disposed = true;
    }
  }
}
