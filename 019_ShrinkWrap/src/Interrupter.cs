using System;
using System.Threading;

namespace ShrinkWrap
{
    /// <summary>
    /// Represents an object that can be used to interrupt a long-running computation.<para/>
    /// <para>See <see cref="Volume.CreateFromMesh(Rhino.Geometry.Mesh,double,double,double,Volume.MeshToVolumeFlags,System.Threading.CancellationToken)"/></para>
    /// <para>See <see cref="Volume.CreateFromPoints(System.Collections.Generic.IEnumerable{Rhino.Geometry.Point3d},double,double,double,System.Threading.CancellationToken)"/></para>.
    /// <para>See <see cref="Volume.CreateFromPoints(System.Collections.Generic.IEnumerable{Rhino.Geometry.Point3d},System.Collections.Generic.IEnumerable{double},double,double,System.Threading.CancellationToken)"/></para>
    /// <para>See <see cref="Volume.Offset(double,System.Threading.CancellationToken)"/></para>
    /// <para>See <see cref="Volume.Smooth(Volume.SmoothType,int,int,System.Threading.CancellationToken)"/></para>
    /// </summary>
    internal class Interrupter : IDisposable
  {
    #region fields
    /// <summary>
    /// already deleted m_ptrs will be IntPtr.Zero
    /// </summary>
    nint m_ptr = IntPtr.Zero;
    #endregion

    /// <summary>
    /// Allocates the native interrupter, which is freed by Dispose or the finalizer.
    /// </summary>
    public Interrupter()
    {
      m_ptr = UnsafeNativeMethods.VDB_Interrupter_New();
    }

    /// <summary>
    /// Request a graceful interruption of the operation being performed with
    ///  the associated cancellation token.
    /// </summary>
    /// <remarks>
    /// An cancellation token can be associated to an interrupter instance of
    ///  this class with the help of the static <see
    ///  cref="CreateFromCancellationToken"/> method.
    /// This interrupter instance can then be associated to several different
    ///  types of geometric modifications, such as offsetting
    ///  (<see cref="Volume.Offset(double, CancellationToken)"/>), or
    ///  smoothing (<see cref="Volume.Smooth(Volume.SmoothType, int, int, CancellationToken)"/>)
    ///  operations on openvdb volumes.
    /// Request an interrupt in order to attempt a graceful abortion of the
    ///  ongoing operation.
    /// </remarks>
    public void RequestInterrupt()
    {
      // Runs as the token's callback on the thread that calls Cancel, while the native operation
      // may be running on another thread.
      UnsafeNativeMethods.VDB_Interrupter_Interrupt(m_ptr);
    }

    public static Interrupter CreateFromCancellationToken(CancellationToken cancelToken)
    {
      // A default token equals None, so it also yields null and callers pass IntPtr.Zero.
      if (cancelToken != CancellationToken.None)
      {
        Interrupter intr = new Interrupter();
        // If the token is already cancelled, Register invokes RequestInterrupt immediately, before
        // the native operation starts.
        cancelToken.Register(intr.RequestInterrupt);
        return intr;
      }
      return null;
    }

    public nint NonConstPointer()
    {
      return m_ptr;
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~Interrupter()
    {
      Dispose(false);
    }
    protected virtual void Dispose(bool disposing)
    {
      // Both the Dispose and finalizer paths free the native object the same way. Zeroing the
      // pointer makes a second call a no-op.
      if (IntPtr.Zero != m_ptr)
      {
        UnsafeNativeMethods.VDB_Interrupter_Delete(m_ptr);
        m_ptr = IntPtr.Zero;
      }
    }
  }
}
