#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Rhino.Runtime.InteropWrappers;
using static Rhino.Runtime.Utilities;

namespace Rhino.Geometry
{
  /// <summary>
  /// Static class with aligns coincident points to the same 3D coordinates.
  /// </summary>
  public static class Aligner
  {
    /// <summary>
    /// Checks if a piece of geometry type is supported.
    /// </summary>
    /// <param name="geometry">A geometry object.</param>
    /// <returns>
    /// True if geometry is supported.
    /// False if geometry is not supported.
    /// </returns>
    [Obsolete("This method has been moved to Align")]
    public static bool SupportsGeometry(GeometryBase geometry)
    {
      if (geometry == null)
        return false;

      bool rc = UnsafeNativeMethods.RHC_AlignVerticesSupportsGeometry(geometry.ConstPointer());
      // Prevents collection of the geometry, and finalization of its native object, while the
      // native check uses its pointer.
      GC.KeepAlive(geometry);
      return rc;
    }

    /// <summary>
    /// Estimates the tolerance that can be used to align the vertices of some geometry.
    /// </summary>
    /// <param name="geometry">An array of geometry objects.</param>
    /// <returns>
    /// -1 if not successful or not enough data.
    /// >= 0 suggested alignment distance.
    /// </returns>
    [Obsolete("This method has been moved to Align.")]
    public static double SuggestDistance(IEnumerable<GeometryBase> geometry)
    {
      if (geometry == null)
        throw new ArgumentNullException(nameof(geometry));

      // The copy gives the pointer array a concrete list; an empty input is still passed to native
      // code, which may return -1.
      var g = new List<GeometryBase>(geometry);
      using(var arr = new SimpleArrayGeometryPointer(g))
      {
        double rc = UnsafeNativeMethods.RHC_AlignVerticesSuggestedDistance(arr.ConstPointer());
        // Keeps the geometries, whose pointers the native array holds, reachable until the native
        // call returns.
        GC.KeepAlive(g);
        return rc;
      }
    }

    /// <summary>
    /// Align vertices to the same 3D coordinate.
    /// </summary>
    /// <param name="geometry">An array of geometry objects.</param>
    /// <param name="distance">
    /// Alignment distance.
    /// <para>
    /// Vertex pairs within this distance are candidates for welding.
    /// Strictly speaking this number is used to estimate the number of 
    /// vertex to vertex tests based on a grid of cube alignmentRange on a side.
    /// </para>
    /// </param>
    /// <param name="onlyNaked">
    /// Only align naked vertices.
    /// <para>
    ///   It true, for vertex pairs to become candidates for merging, they
    ///   both must be boundary points.
    /// </para>
    /// </param>
    /// <param name="average">
    /// Average vertex locations.
    /// <para>
    ///   If true, the weld point will be the average of the merged vertices.
    ///   If false, the vertex with the larger sum of merge weights will
    ///   dominate.
    /// </para>
    /// </param>
    /// <returns>
    /// -1 failure, check log for extra information.
    /// >= 0 the number of changed vertices.
    /// </returns>
    [Obsolete("This method has been moved to Align.")]
    public static int AlignVertices(IEnumerable<GeometryBase> geometry, double distance, bool onlyNaked, bool average)
    {
      // The cast picks the overload taking per-vertex flags; null means every vertex may move.
      return AlignVertices(geometry, distance, onlyNaked, average, (IEnumerable<IEnumerable<bool>> )null);
    }


    /// <summary>
    /// Align vertices to the same 3D coordinate.
    /// </summary>
    /// <param name="geometry">An array of geometry objects.</param>
    /// <param name="distance">
    /// Alignment distance.
    /// <para>
    /// Vertex pairs within this distance are candidates for welding.
    /// Strictly speaking this number is used to estimate the number of 
    /// vertex to vertex tests based on a grid of cube alignmentRange on a side.
    /// </para>
    /// </param>
    /// <param name="onlyNaked">
    /// Only align naked vertices.
    /// <para>
    ///   It true, for vertex pairs to become candidates for merging, they
    ///   both must be boundary points.
    /// </para>
    /// </param>
    /// <param name="average">
    /// Average vertex locations.
    /// <para>
    ///   If true, the weld point will be the average of the merged vertices.
    ///   If false, the vertex with the larger sum of merge weights will
    ///   dominate.
    /// </para>
    /// </param>
    /// <param name="whichVertices">
    /// Which vertices are candidates for welding ?
    /// <para>
    ///   Each of the arrays must be the same length as the number
    ///   of vertices in the correpsonding geometry
    ///  </para>
    ///  <para>
    ///    If a vertex pair makes it past all the other tests for being
    ///    candidates for welding, then each of them is allowed to move only if
    ///    the corresponding "lock" parameter is false. If both are locked, then the
    ///    pair is not a candidate for welding
    ///  </para>
    /// </param>
    /// <returns>
    /// -1 failure, check log for extra information.
    /// >= 0 the number of changed vertices.
    /// </returns>
    [Obsolete("This method has been moved to Align.")]
    public static int AlignVertices(IEnumerable<GeometryBase> geometry, double distance, bool onlyNaked, bool average, IEnumerable<IEnumerable<bool>> whichVertices)
    {
      if (geometry == null)
        throw new ArgumentNullException(nameof(geometry));

      // Materializing the input lets it be validated, counted and appended in separate passes over
      // the same items.
      List<GeometryBase> items = new List<GeometryBase>(geometry);
      foreach (GeometryBase item in items)
      {
        // Nulls are checked first because they would fail in SupportsGeometry's pointer path
        // otherwise; SupportsGeometry itself returns false for null.
        if (null == item)
          throw new ArgumentException("geometry cannot contain null items.", nameof(geometry));
        // Unsupported types are rejected before any native array is allocated, so a failure leaves
        // no native state behind.
        if (!SupportsGeometry(item))
          throw new ArgumentException("geometry has to be meshes, SubDs, point clouds or degree 1 curves.", nameof(geometry));
      }

      List<IEnumerable<bool>> arrays = null;
      if (null != whichVertices)
      {
        // The sequence is copied once so it is enumerated only a single time and can be counted.
        arrays = new List<IEnumerable<bool>>(whichVertices);
        // Flags pair with geometry by index, so a count mismatch would misassign locks; per-array
        // lengths are not checked here.
        if (arrays.Count != items.Count)
          throw new ArgumentException("whichVertices has to have one item per piece of geometry.", nameof(whichVertices));
      }

      IntPtr geom_array_ptr = UnsafeNativeMethods.ON_GeometryArray_New(items.Count);
      try
      {
        // Non-const pointers are appended because aligning moves vertices in the caller's geometry
        // objects in place.
        foreach (GeometryBase geom in items)
          UnsafeNativeMethods.ON_GeometryArray_Append(geom_array_ptr, geom.NonConstPointer());

        // Without per-vertex flags, a zero count with null lengths and a zero address tells native
        // code every vertex is a candidate.
        if (null == arrays)
          return UnsafeNativeMethods.RHC_GeometryVerticesAlign(geom_array_ptr, distance, 0, null, IntPtr.Zero, average, onlyNaked);

        // Null inner arrays throw here rather than reaching native code; each inner array is
        // pinned, and its length and address are passed so native code can match it to the
        // geometry at the same index.
        using (ArrayOfTArrayMarshal<bool> marshal = ArrayOfTArrayMarshal.Create(arrays, NullItemsResponse.Throw))
        {
          return UnsafeNativeMethods.RHC_GeometryVerticesAlign(geom_array_ptr, distance, marshal.Length, marshal.LengthsOfPinnedObjects, marshal.AddressesOfPinnedObjects, average, onlyNaked);
        }
      }
      finally
      {
        // The native array is deleted on every exit path, including validation throws from the
        // marshal; KeepAlive keeps the managed geometries reachable until the native call that
        // used their pointers has returned.
        UnsafeNativeMethods.ON_GeometryArray_Delete(geom_array_ptr);
        GC.KeepAlive(items);
      }
    }
  }
}
