using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rhino.Geometry;

namespace ShrinkWrap
{
    /// <summary>
    /// <para>Volume represents a <b>Signed Distance Field</b> (SDF).</para>
    /// <para>Volumes are an alternative geometry representation using regular voxel grid data instead of NURBS curves or surfaces, where each voxel has a value. Mesh data is obtained by applying  an isosurfacing algorithm. A SDF stores the signed distance of each grid point to its closest surface. The signs are defined by using a negative distance for all points interior to the surface, and a positive distance for all points exterior to the surface. Internally, Volumes use <b>OpenVDB</b>.</para>
    /// <para>Volume constructors allow control of all properties relevant for the isosurfacing algorithm, such as VoxelSize and ExteriorBandWidth. Appropriate values for each setting (relative to the geometry and distances) can greatly impact the algorithm's computing speed and memory usage. The properties used are generally necessary for compatibility with OpenVDB and its tools.</para>
    /// <para>The Difference, Union and Intersect methods are equivalent to Boolean Difference, Union and Intersection. They can be used to combine two Volumes. A <b>Level Set Offset</b> method expands or contracts the surface based on a fixed distance.</para>
    /// <para>Volumes can also be created from meshes, point clouds and existing Volumes. <b>CreateFromMesh</b> is currently limited to closed mesh inputs. <b>CreateFromPoints</b> generates a Volume that represents spherical extrusions of a point cloud.</para>
    /// <para>Transform can be used to apply translations and other affine or linear transforms to the volume geometry.</para>
    /// </summary>
    internal class Volume : IDisposable
  {
    #region fields
    /// <summary>
    /// already deleted m_ptrs will be IntPtr.Zero
    /// </summary>
    nint m_ptr = IntPtr.Zero;
    #endregion

    /// <summary>
    /// Takes ownership of a native grid pointer, which this object deletes on Dispose or
    /// finalization. Never wrap the same pointer in two Volumes, or it is deleted twice.
    /// </summary>
    internal Volume(IntPtr ptr)
    {
      m_ptr = ptr;
    }

    /// <summary>
    /// populates this volume with empty data
    /// </summary>
    public Volume()
    {
      // This is the same native constructor as the copy constructor, but with no source grid.
      m_ptr = UnsafeNativeMethods.VDB_FloatGrid_New(IntPtr.Zero);
    }

    /// <summary>
    /// Creates a copy of a volume
    /// </summary>
    /// <param name="volume">volume to duplicate</param>
    public Volume(Volume volume)
    {
      // A null source gives an empty grid instead of throwing.
      if (volume == null)
        m_ptr = UnsafeNativeMethods.VDB_FloatGrid_New(IntPtr.Zero);
      else
      {
        IntPtr const_ptr_this = volume.ConstPointer();
        m_ptr = UnsafeNativeMethods.VDB_FloatGrid_New(const_ptr_this);
      }
      // The source's finalizer deletes its native grid, so the source is kept reachable until the
      // native copy has read it.
      GC.KeepAlive(volume);
    }

    /// <summary>
    /// Applies a transform, such as simple translation, scaling and rotation. 
    /// </summary>
    /// <param name="xform">Transform</param>
    /// <returns>true if transform was successful</returns>
    public bool Transform(Transform xform)
    {
      // An invalid transform returns false and leaves the grid untouched.
      if (!xform.IsValid) return false;
      // 16 values in column order because rowDominant is false. The native side receives m.Length
      // as the count and must read them in that same order.
      double[] m = xform.ToDoubleArray(false);
      return UnsafeNativeMethods.VDB_FloatGrid_Transform(m_ptr, m.Length, m);
    }

    /// <summary>
    /// <para>Computes the union of this volume and the input volume. The boolean does not change the input volume, instead it modifies the Volume from which it is called. You can conserve a version of the original Volume by duplicating it before the operation.</para>
    /// </summary>
    /// <param name="volume"> The volume to union.</param>
    /// <returns>True if the boolean operation was successful, otherwise false.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public bool BooleanUnion(Volume volume)
    {
      // A null argument throws rather than returning false; false is left for a failure reported
      // by the native call. Only this grid is changed.
      if (volume == null)
        throw new ArgumentNullException("volume");

      IntPtr ptr_this = NonConstPointer();
      IntPtr const_ptr_volume = volume.ConstPointer();
      bool rc = UnsafeNativeMethods.VDB_FloatGrid_BooleanUnion(ptr_this, const_ptr_volume);
      GC.KeepAlive(volume);
      return rc;
    }

    /// <summary>
    /// <para>Computes the difference of this volume and the input volume. The boolean does not change the input volume, instead it modifies the Volume from which it is called. You can conserve a version of the original Volume by duplicating it before the operation.</para>
    /// </summary>
    /// <param name="volume">Volume used to subtract from this volume.</param>
    /// <returns>True if the boolean operation was successful, otherwise false.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public bool BooleanDifference(Volume volume)
    {
      // A null argument throws. The argument is subtracted from this grid, so operand order
      // matters, unlike union and intersection.
      if (volume == null)
        throw new ArgumentNullException("volume");

      IntPtr ptr_this = NonConstPointer();
      IntPtr const_ptr_volume = volume.ConstPointer();
      bool rc = UnsafeNativeMethods.VDB_FloatGrid_BooleanDifference(ptr_this, const_ptr_volume);
      GC.KeepAlive(volume);
      return rc;
    }

    /// <summary>
    /// <para>Computes the intersection of this volume and the input volume. The boolean does not change the input volume, instead it modifies the Volume from which it is called. You can conserve a version of the original Volume by duplicating it before the operation.</para>
    /// </summary>
    /// <param name="volume">Volume to intersect.</param>
    /// <returns> True if the boolean operation was successful, otherwise false.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public bool BooleanIntersection(Volume volume)
    {
      // A null argument throws. Only this grid is changed; the argument is only read.
      if (volume == null)
        throw new ArgumentNullException("volume");

      IntPtr ptr_this = NonConstPointer();
      IntPtr const_ptr_volume = volume.ConstPointer();
      bool rc = UnsafeNativeMethods.VDB_FloatGrid_BooleanIntersection(ptr_this, const_ptr_volume);
      GC.KeepAlive(volume);
      return rc;
    }

    /// <summary>
    /// <para>Offsets the Volume isosurface by the specified "Offset". The operations happens in voxelSpace, so the Volumes VoxelSize needs to be taken into account for the "Offset".</para>
    /// </summary>
    /// <param name="offset">Offset Distance</param>
    /// <returns>True if successful, otherwise false.</returns>
    public bool Offset(double offset)
    {
      IntPtr ptr_this = NonConstPointer();
      // IntPtr.Zero means there is no interrupter, so the operation cannot be cancelled.
      return UnsafeNativeMethods.VDB_FloatGrid_Offset(ptr_this, offset, IntPtr.Zero);
    }

    /// <summary>
    /// <para>Offsets the Volume isosurface by the specified "Offset". The operations happens in voxelSpace, so the Volumes VoxelSize needs to be taken into account for the "Offset".</para>
    /// </summary>
    /// <param name="offset">Offset Distance</param>
    /// <param name="cancelToken">A <see cref="CancellationToken"/> used as a form of converative cancellation if needed.</param>
    /// <returns>True if successful, otherwise false.</returns>
    public bool Offset(double offset, CancellationToken cancelToken)
    {
      // For CancellationToken.None this is null, so IntPtr.Zero is passed and the call behaves
      // like the overload without a token.
      Interrupter intr = Interrupter.CreateFromCancellationToken(cancelToken);
      IntPtr ptr_intr = (intr != null) ? intr.NonConstPointer() : IntPtr.Zero;

      IntPtr ptr_this = NonConstPointer();
      bool rc = UnsafeNativeMethods.VDB_FloatGrid_Offset(ptr_this, offset, ptr_intr);
      // intr is used here after the native call, so it stays reachable during the call without
      // GC.KeepAlive.
      if (intr != null)
        intr.Dispose();

      return rc;
    }

    /// <summary>
    /// Values cross to native code as uint. Keep the numbering fixed, because reordering would
    /// select a different filter.
    /// </summary>
    public enum SmoothType : uint
    {
      Gaussian = 0,
      Laplacian = 1,
      Mean = 2,
      MeanCurvature = 3,
      Median = 4
    }
    /// <summary>
    /// <para>Smooths the volume by a specified operations. Please see the "SmoothType" for further details.</para>
    /// </summary>
    /// <param name="smoothType">Enum type of smoothing operations on the Volume.</param>
    /// <param name="iterations">Number of iterations the smoothing operation should be applied.</param>
    /// <param name="width">Kernel radius for some of the smoothing operations in "smoothType."</param>
    /// <returns>True if succesful, otherwise fals</returns>
    public bool Smooth(SmoothType smoothType, int iterations, int width)
    {
      IntPtr ptr_this = NonConstPointer();
      // width is the kernel radius in voxels; DoShrinkWrap always passes 1.
      return UnsafeNativeMethods.VDB_FloatGrid_Smooth(ptr_this, (uint)smoothType, iterations, width, IntPtr.Zero);
    }

    /// <summary>
    /// <para>Smooths the volume by a specified operations. Please see the "SmoothType" for further details.</para>
    /// </summary>
    /// <param name="smoothType">Enum type of smoothing operations on the Volume.</param>
    /// <param name="iterations">Number of iterations the smoothing operation should be applied.</param>
    /// <param name="width">Kernel radius for some of the smoothing operations in the "smoothType."</param>
    /// <param name="cancelToken">A <see cref="CancellationToken"/> used as a form of converative cancellation.</param>
    /// <returns>True if successful, otherwise false.</returns>
    public bool Smooth(SmoothType smoothType, int iterations, int width, CancellationToken cancelToken)
    {
      Interrupter intr = Interrupter.CreateFromCancellationToken(cancelToken);
      IntPtr ptr_intr = (intr != null) ? intr.NonConstPointer() : IntPtr.Zero;

      IntPtr ptr_this = NonConstPointer();
      // A cancelled run still reaches Dispose below, and rc reports the native result.
      bool rc = UnsafeNativeMethods.VDB_FloatGrid_Smooth(ptr_this, (uint)smoothType, iterations, width, ptr_intr);
      if (intr != null)
        intr.Dispose();

      return rc;
    }

    /// <summary>
    /// <para>Converts the Volume back to a polygonal mesh. Currently only the "Marching Cubes" algorithm is supported. The Isovalue of the isosurfacing algorithm.</para>
    /// </summary>
    /// <param name="isovalue">Core Value of the isosurfacing algorithm. This distance should match the Offset value of the mesh (minus if the resulting mesh turns out inside out).</param>
    /// <returns>Polygonal output mesh, corresponding to the Volume's isosurface.</returns>
    public Mesh ToMesh(double isovalue)
    {
      // A failed conversion gives null rather than an empty mesh, so callers must null-check.
      FloatMesh output_mesh = new FloatMesh(this, isovalue);
      if (!output_mesh.IsValid)
        return null;
      return output_mesh.ToMesh();
    }

    /// <summary>
    /// <para>Converts the Volume back to a polygonal mesh. Currently only the "Marching Cubes" algorithm is supported. The Isovalue of the isosurfacing algorithm.</para>
    /// </summary>
    /// <param name="isovalue">Core Value of the isosurfacing algorithm. This distance should match the Offset value of the mesh (minus if the resulting mesh turns out inside out).</param>
    /// <param name="adaptivity"> Controls the degree to which the surface geometry is smoothed and polygons are combined in the isosurfacing algorithm.</param>
    /// <returns>Polygonal output mesh, corresponding to the Volume's isosurface.</returns>
    public Mesh ToMesh(double isovalue, double adaptivity)
    {
      // Adaptivity passes through unchanged. DoShrinkWrap uses PolygonOptimization * 0.002, so 50
      // gives 0.1.
      FloatMesh output_mesh = new FloatMesh(this, isovalue, adaptivity, true);
      if (!output_mesh.IsValid)
        return null;
      return output_mesh.ToMesh();
    }

    /// <summary>
    /// <para>Converts the Volume back to a polygonal mesh. Currently only the "Marching Cubes" algorithm is supported. The Isovalue of the isosurfacing algorithm.</para>
    /// </summary>
    /// <param name="settings">Conversion settings into a polymesh.</param>
    /// <returns>Polygonal output mesh, corresponding to the Volume's isosurface.</returns>
    public Mesh ToMesh(VolumeSettings settings)
    {
      // settings must not be null; it is dereferenced without a check.
      return ToMesh(settings.IsoValue, settings.Adaptivity);
    }

    /// <summary>
    /// Bit flags that may be combined. The values cross to native code as uint, so the bit
    /// positions must stay fixed. None keeps the signed field with all default processing.
    /// </summary>
    [Flags]
    public enum MeshToVolumeFlags : int
    {
      None = 0,
      UnsignedDistanceField = (1 << 0),
      DisableIntersectingVoxelRemoval = (1 << 1),
      DisableRenormalization = (1 << 2),
      DisableNarrowBandTrimming = (1 << 3)
    }

    /// <summary>
    /// <para>Creates a Volume from a polygonal mesh. The mesh is assumed closed. Only closed meshes will result in a valid signed distance field stored within the Volume. The voxel size and band widths are taken from the plug-in settings. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// </summary>
    /// <param name="mesh">Input closed polygonal mesh.</param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    public static Volume CreateFromMesh(Mesh mesh)
    {
      // Requires Rhino to have constructed the plug-in, since Instance is read without a null
      // check.
      VolumeParameters setting = new(ShrinkWrapPlugin.Instance.Settings);
      return CreateFromMesh(mesh, setting.VoxelSize, setting.ExteriorBandWidth, setting.InteriorBandWidth, MeshToVolumeFlags.None);
    }

    /// <summary>
    /// <para>Creates a Volume from a polygonal mesh. The mesh is assumed closed. Only closed meshes will result in a valid signed distance field stored within the Volume. A "bounding box" is determined from the mesh bounds and a "exteriorBandWidth" and "interiorBandWidth" around the mesh. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// </summary>
    /// <param name="mesh">Input closed polygonal mesh.</param>
    /// <param name="voxelSize">Size of the individual voxels.</param>
    /// <param name="exteriorBandWidth">Width of the band outside the surface.</param>
    /// <param name="interiorBandWidth">Width of the band inside the surface.</param>
    /// <param name="meshToVolumeFlags"><see cref="Volume.MeshToVolumeFlags"/></param>
    /// <returns>Output Volume if succesful, otherwise null.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Volume CreateFromMesh(Mesh mesh, double voxelSize, double exteriorBandWidth, double interiorBandWidth, MeshToVolumeFlags meshToVolumeFlags = MeshToVolumeFlags.None)
    {
      if (mesh == null)
        throw new ArgumentNullException("mesh");

      // The mesh is first converted with voxelSize; if that conversion is invalid, the method
      // returns null before any grid is built.
      FloatMesh output_mesh = new FloatMesh(mesh, voxelSize);
      if (!output_mesh.IsValid)
        return null;

      IntPtr const_ptr_mesh = output_mesh.ConstPointer();
      IntPtr rc = UnsafeNativeMethods.VDB_FloatGrid_CreateFromMesh(const_ptr_mesh, voxelSize, exteriorBandWidth, interiorBandWidth, (uint)meshToVolumeFlags, IntPtr.Zero);
      // The native call reads through output_mesh's pointer, so both meshes are kept reachable
      // until it returns.
      GC.KeepAlive(mesh);
      GC.KeepAlive(output_mesh);
      // Zero signals native failure. A Volume never wraps Zero.
      if (IntPtr.Zero != rc)
        return new Volume(rc);
      return null;
    }

    /// <summary>
    /// <para>Creates a Volume from a polygonal mesh. The mesh is assumed closed. Only closed meshes will result in a valid signed distance field stored within the Volume. A "bounding box" is determined from the mesh bounds and a "exteriorBandWidth" and "interiorBandWidth" around the mesh. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// </summary>
    /// <param name="mesh">Input closed polygonal mesh.</param>
    /// <param name="voxelSize">Size of the individual voxels.</param>
    /// <param name="exteriorBandWidth">Width of the band outside the surface.</param>
    /// <param name="interiorBandWidth">Width of the band inside the surface.</param>
    /// <param name="meshToVolumeFlags"><see cref="Volume.MeshToVolumeFlags"/></param>
    /// <param name="cancelToken">A <see cref="CancellationToken"/> used as a form of converative cancellation.</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    public static Volume CreateFromMesh(Mesh mesh, double voxelSize, double exteriorBandWidth, double interiorBandWidth, MeshToVolumeFlags meshToVolumeFlags, CancellationToken cancelToken)
    {
      if (mesh == null)
        throw new ArgumentNullException("mesh");

      FloatMesh output_mesh = new FloatMesh(mesh, voxelSize);
      if (!output_mesh.IsValid)
        return null;

      // null for CancellationToken.None, in which case Zero is passed and cancellation is off.
      Interrupter cancel = Interrupter.CreateFromCancellationToken(cancelToken);
      IntPtr ptr_intr = (cancel != null) ? cancel.NonConstPointer() : IntPtr.Zero;

      IntPtr const_ptr_mesh = output_mesh.ConstPointer();
      IntPtr rc = UnsafeNativeMethods.VDB_FloatGrid_CreateFromMesh(const_ptr_mesh, voxelSize, exteriorBandWidth, interiorBandWidth, (uint)meshToVolumeFlags, ptr_intr);
      GC.KeepAlive(mesh);
      GC.KeepAlive(output_mesh);
      // Prevents the interrupter's finalizer from deleting the native object while the native call
      // may still poll it.
      GC.KeepAlive(cancel);
      if (cancel != null)
        cancel.Dispose();

      if (IntPtr.Zero == rc)
        return null;
      return new Volume(rc);
    }

    /// <summary>
    /// <para>Creates a Volume from a polygonal mesh. The mesh is assumed closed. Only closed meshes will result in a valid signed distance field stored within the Volume. A "bounding box" is determined from the mesh bounds and a "exteriorBandWidth" and "interiorBandWidth" around the mesh. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// </summary>
    /// <param name="mesh">Input closed polygonal mesh.</param>
    /// <param name="settings">A <see cref="VolumeSettings"/> object defining all settings to create a  Volume from a mesh.</param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    public static Volume CreateFromMesh(Mesh mesh, VolumeSettings settings)
    {
      // The single Bandwidth value is used for both the exterior and the interior band.
      return CreateFromMesh(mesh, settings.VoxelSize, settings.Bandwidth, settings.Bandwidth, MeshToVolumeFlags.None);
    }

    /// <summary>
    /// <para>Creates a Volume from a polygonal mesh. The mesh is assumed closed. Only closed meshes will result in a valid signed distance field stored within the Volume. A "bounding box" is determined from the mesh bounds and a "exteriorBandWidth" and "interiorBandWidth" around the mesh. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// </summary>
    /// <param name="mesh">Input closed polygonal mesh.</param>
    /// <param name="settings">A <see cref="VolumeSettings"/> object defining all settings to create a Volume from a mesh.</param>
    /// <param name="cancelToken">A <see cref="CancellationToken"/> used as a form of converative cancellation.</param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    public static Volume CreateFromMesh(Mesh mesh, VolumeSettings settings, CancellationToken cancelToken)
    {
      // Same as above; the token can interrupt the native conversion.
      return CreateFromMesh(mesh, settings.VoxelSize, settings.Bandwidth, settings.Bandwidth, MeshToVolumeFlags.None, cancelToken);
    }

    /// <summary>
    /// <para>Creates a Volume from a point cloud. A bounding box is determined from the point cloud bounds and a spherical "radius" around the points. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// <para>Notes: The constructor might not be as flexible as the mesh or polycurve constructor. If you need access to more settings please inquire.</para>
    /// </summary>
    /// <param name="points">Input Point Cloud.</param>
    /// <param name="radius">Radius around each point from which the Volume is constructed. The resulting Volume will connect in these spherical extrusions around each point (if the gap is smaller than the radius).</param>
    /// <param name="voxelSize">Size of the individual Voxels. Typically 1mm or smaller.</param>
    /// <param name="halfWidth">Half Width of the Volume's interface band. Typically at least 1 voxel larger than the smallest expected gap between two disconnected points.</param>
    /// <returns>Output Volume if succesful, otherwise null.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Volume CreateFromPoints(IEnumerable<Point3d> points, double radius, double voxelSize, double halfWidth)
    {
      // One radius is passed as a one-element list. ShrinkWrap(PointCloud, ...) instead repeats
      // the radius once per point.
      return CreateFromPoints(points, new double[] { radius }, voxelSize, halfWidth);
    }

    /// <summary>
    /// <para>Creates a Volume from a point cloud. A bounding box is determined from the point cloud bounds and a spherical "radius" around the points. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// <para>Notes: The constructor might not be as flexible as the mesh or polycurve constructor. If you need access to more settings please inquire.</para>
    /// </summary>
    /// <param name="points">Input Point Cloud.</param>
    /// <param name="radius">Radius around each point from which the Volume is constructed. The resulting Volume will connect in these spherical extrusions around each point (if the gap is smaller than the radius).</param>
    /// <param name="voxelSize">Size of the individual Voxels. Typically 1mm or smaller.</param>
    /// <param name="halfWidth">Half Width of the Volume's interface band. Typically at least 1 voxel larger than the smallest expected gap between two disconnected points.</param>
    /// <param name="cancelToken">A <see cref="CancellationToken"/> used as a form of converative cancellation.</param>
    /// <returns>Output Volume if succesful, otherwise null.</returns>
    public static Volume CreateFromPoints(IEnumerable<Point3d> points, double radius, double voxelSize, double halfWidth, CancellationToken cancelToken)
    {
      return CreateFromPoints(points, new double[] { radius }, voxelSize, halfWidth, cancelToken);
    }

    /// <summary>
    /// <para>Creates a Volume from a point cloud. A bounding box is determined from the point cloud bounds and a spherical "radius" around the points. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// <para>Notes: The constructor might not be as flexible as the mesh or polycurve constructor. If you need access to more settings please inquire.</para>
    /// </summary>
    /// <param name="points">Input Point Cloud.</param>
    /// <param name="radius">An <see cref="IEnumerable{T}"/> of different radii around each point from which the Volume is constructed. The resulting Volume will connect in these spherical extrusions around each point (if the gap is smaller than the radius).</param>
    /// <param name="voxelSize">Size of the individual Voxels. Typically 1mm or smaller.</param>
    /// <param name="halfWidth">Half Width of the Volume's interface band. Typically at least 1 voxel larger than the smallest expected gap between two disconnected points.</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <returns>Output Volume if succesful, otherwise null.</returns>
    public static Volume CreateFromPoints(IEnumerable<Point3d> points, IEnumerable<double> radius, double voxelSize, double halfWidth)
    {
      // Only points is checked. radius must also be non-null, because Count() on null throws
      // ArgumentNullException.
      if (points == null)
        throw new ArgumentNullException("points");

      // Points are flattened to x,y,z triples, so 2 points give 6 doubles. The count passed below
      // is the number of doubles, not the number of points.
      List<double> point_data = new List<double>();
      foreach (Point3d pt in points)
      {
        point_data.Add(pt.X);
        point_data.Add(pt.Y);
        point_data.Add(pt.Z);
      }

      IntPtr rc = UnsafeNativeMethods.VDB_FloatGrid_CreateFromPoints(point_data.Count, point_data.ToArray(), radius.Count(), radius.ToArray(), voxelSize, halfWidth, IntPtr.Zero);
      GC.KeepAlive(points);
      GC.KeepAlive(radius);
      if (IntPtr.Zero != rc)
        return new Volume(rc);
      return null;
    }

    /// <summary>
    /// <para>Creates a Volume from a point cloud. A bounding box is determined from the point cloud bounds and a spherical "radius" around the points. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// <para>Notes: The constructor might not be as flexible as the mesh or polycurve constructor. If you need access to more settings please inquire.</para>
    /// </summary>
    /// <param name="points">Input Point Cloud.</param>
    /// <param name="radius">An <see cref="IEnumerable{T}"/> of different radii around each point from which the Volume is constructed. The resulting Volume will connect in these spherical extrusions around each point (if the gap is smaller than the radius).</param>
    /// <param name="voxelSize">Size of the individual Voxels. Typically 1mm or smaller.</param>
    /// <param name="halfWidth">Half Width of the Volume's interface band. Typically at least 1 voxel larger than the smallest expected gap between two disconnected points.</param>
    /// <param name="cancelToken">A <see cref="CancellationToken"/> used as a form of converative cancellation.</param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Volume CreateFromPoints(IEnumerable<Point3d> points, IEnumerable<double> radius, double voxelSize, double halfWidth, CancellationToken cancelToken)
    {
      // Same rules as the overload without a token: radius must be non-null, and the count passed
      // is three times the number of points.
      if (points == null)
        throw new ArgumentNullException("points");
      List<double> point_data = new List<double>();
      foreach (Point3d pt in points)
      {
        point_data.Add(pt.X);
        point_data.Add(pt.Y);
        point_data.Add(pt.Z);
      }

      Interrupter cancel = Interrupter.CreateFromCancellationToken(cancelToken);
      IntPtr ptr_intr = (cancel != null) ? cancel.NonConstPointer() : IntPtr.Zero;

      IntPtr rc = UnsafeNativeMethods.VDB_FloatGrid_CreateFromPoints(point_data.Count, point_data.ToArray(), radius.Count(), radius.ToArray(), voxelSize, halfWidth, ptr_intr);
      GC.KeepAlive(points);
      GC.KeepAlive(radius);
      // Keeps the interrupter alive until the native call has returned.
      GC.KeepAlive(cancel);
      if (cancel != null)
        cancel.Dispose();

      if (IntPtr.Zero != rc)
        return new Volume(rc);
      return null;
    }

    /// <summary>
    /// <para>Creates a Volume from a point cloud. A bounding box is determined from the point cloud bounds and a spherical "radius" around the points. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// <para>Notes: The constructor might not be as flexible as the mesh or polycurve constructor. If you need access to more settings please inquire.</para>
    /// </summary>
    /// <param name="points">Input Point Cloud.</param>
    /// <param name="radius">An <see cref="IEnumerable{T}"/> of different radii around each point from which the Volume is constructed. The resulting Volume will connect in these spherical extrusions around each point (if the gap is smaller than the radius).</param>
    /// <param name="settings">The settings to create the volume from point cloud</param>
    /// <returns>Output Volume if succesful, otherwise null.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Volume CreateFromPoints(IEnumerable<Point3d> points, IEnumerable<double> radius, VolumeSettings settings)
    {
      // Bandwidth is used as the half width of the band.
      return CreateFromPoints(points, radius, settings.VoxelSize, settings.Bandwidth);
    }

    /// <summary>
    /// <para>Creates a Volume from a point cloud. A bounding box is determined from the point cloud bounds and a spherical "radius" around the points. Evaluates all voxels within the bounding box and stores them in an OpenVDB FloatGrid object (<a href="openvdb.org">openvdb.org</a>).</para>
    /// <para>Notes: The constructor might not be as flexible as the mesh or polycurve constructor. If you need access to more settings please inquire.</para>
    /// </summary>
    /// <param name="points">Input Point Cloud.</param>
    /// <param name="radius">An <see cref="IEnumerable{T}"/> of different radii around each point from which the Volume is constructed. The resulting Volume will connect in these spherical extrusions around each point (if the gap is smaller than the radius).</param>
    /// <param name="settings">The settings to create the volume from point cloud</param>
    /// <param name="cancelToken">A <see cref="CancellationToken"/> used as a form of converative cancellation.</param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    public static Volume CreateFromPoints(IEnumerable<Point3d> points, IEnumerable<double> radius, VolumeSettings settings, CancellationToken cancelToken)
    {
      return CreateFromPoints(points, radius, settings.VoxelSize, settings.Bandwidth, cancelToken);
    }

    /// <summary>
    /// <para>Computes the union of two Volumes. </para>
    /// </summary>
    /// <param name="volume0">First input Volume.</param>
    /// <param name="volume1">Second input Volume</param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Volume CreateFromBooleanUnion(Volume volume0, Volume volume1)
    {
      // Unlike BooleanUnion, both inputs are left unchanged and a new Volume is returned.
      if (volume0 == null)
        throw new ArgumentNullException("volume0");

      if (volume1 == null)
        throw new ArgumentNullException("volume1");

      IntPtr const_ptr_volume0 = volume0.ConstPointer();
      IntPtr const_ptr_volume1 = volume1.ConstPointer();
      IntPtr rc = UnsafeNativeMethods.VDB_FloatGrid_CreateFromBooleanUnion(const_ptr_volume0, const_ptr_volume1);
      GC.KeepAlive(volume0);
      GC.KeepAlive(volume1);
      if (IntPtr.Zero != rc)
        return new Volume(rc);
      return null;
    }

    /// <summary>
    /// <para>Computes the difference of two Volumes.</para>
    /// </summary>
    /// <param name="volume0">First input Volume.</param>
    /// <param name="volume1">Second <see cref="Volume"/></param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Volume CreateFromBooleanDifference(Volume volume0, Volume volume1)
    {
      // Operand order matters: volume1 is the one taken away from volume0.
      if (volume0 == null)
        throw new ArgumentNullException("volume0");

      if (volume1 == null)
        throw new ArgumentNullException("volume1");

      IntPtr const_ptr_volume0 = volume0.ConstPointer();
      IntPtr const_ptr_volume1 = volume1.ConstPointer();
      IntPtr rc = UnsafeNativeMethods.VDB_FloatGrid_CreateFromBooleanDifference(const_ptr_volume0, const_ptr_volume1);
      GC.KeepAlive(volume0);
      GC.KeepAlive(volume1);
      if (IntPtr.Zero != rc)
        return new Volume(rc);
      return null;
    }

    /// <summary>
    /// <para>Computes the intersection of two Volumes.</para>
    /// </summary>
    /// <param name="volume0">First input Volume.</param>
    /// <param name="volume1">Second input Volume.</param>
    /// <returns>Output Volume if successful, otherwise null.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Volume CreateFromBooleanIntersection(Volume volume0, Volume volume1)
    {
      // Both inputs are left unchanged; a new Volume is returned, or null on native failure.
      if (volume0 == null)
        throw new ArgumentNullException("volume0");

      if (volume1 == null)
        throw new ArgumentNullException("volume1");

      IntPtr const_ptr_volume0 = volume0.ConstPointer();
      IntPtr const_ptr_volume1 = volume1.ConstPointer();
      IntPtr rc = UnsafeNativeMethods.VDB_FloatGrid_CreateFromBooleanIntersection(const_ptr_volume0, const_ptr_volume1);
      GC.KeepAlive(volume0);
      GC.KeepAlive(volume1);
      if (IntPtr.Zero != rc)
        return new Volume(rc);
      return null;
    }

    /// <summary>
    /// Both accessors return the same raw pointer; the names only mark intended use. After disposal
    /// they return IntPtr.Zero.
    /// </summary>
    public IntPtr ConstPointer()
    {
      return m_ptr;
    }
    /// <summary>
    /// Non-const access to the pointer
    /// </summary>
    public IntPtr NonConstPointer()
    {
      return m_ptr;
    }

    /// <summary>
    /// Suppressing finalization after the native grid is freed keeps the finalizer from running
    /// later.
    /// </summary>
    public void Dispose()
    {
      InternalDispose();
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// This frees the native grid if Dispose was never called. It is why every method that hands a
    /// pointer to native code keeps the owner reachable.
    /// </summary>
    ~Volume()
    {
      InternalDispose();
    }
    void InternalDispose()
    {
      // Zeroing after deletion makes repeated calls, and a finalizer after Dispose, a no-op.
      if (IntPtr.Zero != m_ptr)
      {
        UnsafeNativeMethods.VDB_FloatGrid_Delete(m_ptr);
        m_ptr = IntPtr.Zero;
      }
    }
  }
}
