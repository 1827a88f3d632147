using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Runtime;

namespace ShrinkWrap
{
  /// <summary>
  /// Service object handed out by GetPlugInObject. It keeps the translation used to move input to
  /// the origin and results back.
  /// </summary>
  internal class ShrinkWrapForRhinoCommon : IShrinkWrapService
  {
    /// <summary>
    /// Translation that moves an input's bounding-box center to the world origin. The mesh and
    /// point cloud helpers set it only while it is Unset; each ShrinkWrap call clears it first.
    /// </summary>
    private Vector3d m_wrap_transform = Vector3d.Unset;
    private Point3d m_selected_objects_center = Point3d.Unset;

    /// <summary>
    /// Performs shrink wrapping in Rhino.
    /// </summary>
    /// <param name="mesh">The mesh to shrink wrap.</param>
    /// <param name="parameters">Parameters on how to shrink wrap.</param>
    /// <returns>Shrink-wrapped mesh on success, null on failure.</returns>
    public Mesh ShrinkWrap(Mesh mesh, ShrinkWrapParameters parameters)
    {
      // The input is not recentered here. The stored translation is cleared first, so the reset in
      // DoShrinkWrap leaves the result in place.
      m_wrap_transform = Vector3d.Unset;
      return DoShrinkWrap(mesh, parameters, CancellationToken.None);
    }

    /// <summary>
    /// Performs shrink wrapping in Rhino.
    /// </summary>
    /// <param name="meshes">The meshes to shrink wrap.</param>
    /// <param name="parameters">Parameters on how to shrink wrap.</param>
    /// <returns>Shrink-wrapped mesh on success, null on failure.</returns>
    public Mesh ShrinkWrap(IEnumerable<Mesh> meshes, ShrinkWrapParameters parameters)
    {
      // Input with no vertices returns null before any volume work. A null sequence throws in
      // MergeMeshes.
      Mesh mesh_to_wrap = MergeMeshes(meshes);
      if (!mesh_to_wrap.Vertices.Any())
        return null;

      // The stored translation is undone on the result inside DoShrinkWrap. For example, a center
      // of (100,50,0) stores (-100,-50,0), and the result is then moved by (100,50,0).
      m_wrap_transform = Vector3d.Unset;
      TransformMeshOrigin(ref mesh_to_wrap, false);
      return DoShrinkWrap(mesh_to_wrap, parameters, CancellationToken.None);
    }

    /// <summary>
    /// Performs shrink wrapping in Rhino.
    /// </summary>
    /// <param name="pointCloud">The point cloud to shrink wrap.</param>
    /// <param name="parameters">Parameters on how to shrink wrap.</param>
    /// <returns>Shrink-wrapped mesh on success, null on failure.</returns>
    public Mesh ShrinkWrap(PointCloud pointCloud, ShrinkWrapParameters parameters)
    {
      if (pointCloud == null)
        return null;
      m_wrap_transform = Vector3d.Unset;
      TransformMeshOrigin(ref pointCloud, false);
      // Sphere radius is 1.6 times the edge length, rounded to 5 decimals; 0.5 gives 0.8.
      var radius = Math.Round(parameters.TargetEdgeLength * 1.6, 5);
      var points = pointCloud.GetPoints();
      // One radius per point, so the counts passed to native code match.
      var radii = Enumerable.Repeat(radius, pointCloud.Count).ToArray();

      // Voxel size equals TargetEdgeLength, and the band half width is 1.
      Volume volume_local = Volume.CreateFromPoints(
        points, radii, parameters.TargetEdgeLength, 1);
      // The sphere union is meshed at isovalue 0. The next step re-voxelizes that mesh, so offset
      // and smoothing act on a mesh-derived field, as in DoShrinkWrap.
      Mesh intermediate_mesh = volume_local?.ToMesh(0, .001);

      if (intermediate_mesh == null)
        return null;

      var sdfVolume = Volume.CreateFromMesh(intermediate_mesh,
        parameters.TargetEdgeLength, 3, 3, Volume.MeshToVolumeFlags.None);

      // A null volume falls through every ?. step, giving a null result.
      if (parameters.Offset != 0)
        sdfVolume?.Offset(parameters.Offset);

      if (parameters.SmoothingIterations != 0)
        sdfVolume?.Smooth(Volume.SmoothType.Laplacian, Convert.ToInt16(parameters.SmoothingIterations), 1);

      // Adaptivity is PolygonOptimization * 0.002, so 50 gives 0.1.
      var resultMesh = sdfVolume?.ToMesh(0, parameters.PolygonOptimization * .002);


      TransformMeshOrigin(ref resultMesh, true);
      return resultMesh ?? null;

    }

    /// <summary>
    /// Performs shrink wrapping in Rhino.
    /// </summary>
    /// <param name="geometryBases">Rhino geometry objects to shrink wrap.</param>
    /// <param name="parameters">Parameters on how to shrink wrap.</param>
    /// <param name="meshingParameters">Parameters on how to convert curves, breps, surfaces etc. to meshes.</param>
    /// <returns>Shrink-wrapped mesh on success, null on failure.</returns>
    public Mesh ShrinkWrap(IEnumerable<GeometryBase> geometryBases, ShrinkWrapParameters parameters, MeshingParameters meshingParameters)
    {
      // With InflateVerticesAndPoints set, the point cloud is wrapped, and it also holds every
      // vertex from the meshed input; otherwise the merged mesh is wrapped.
      Mesh input_mesh = ProcessInputGeometry(geometryBases, parameters, meshingParameters, out PointCloud pointCloud);
      var resultMesh = parameters.InflateVerticesAndPoints ? ShrinkWrap(pointCloud, parameters) : ShrinkWrap(input_mesh, parameters);

      return resultMesh;
    }

    private Mesh DoShrinkWrap(Mesh mesh, ShrinkWrapParameters parameters, CancellationToken token)
    {
      // Any exception, including the argument checks in Volume, ends as a null result.
      try
      {
        if (parameters.FillHolesInInputObjects)
          mesh.FillHoles();

        // Voxel size equals TargetEdgeLength, and both band widths are fixed at 3.
        Volume sdfVolume = Volume.CreateFromMesh(mesh, parameters.TargetEdgeLength, 3, 3, Volume.MeshToVolumeFlags.None, token);

        if (sdfVolume == null)
        {
          return null;
        }

        // Offset is not passed the token, so only creation and smoothing can be interrupted.
        if (parameters.Offset != 0)
          sdfVolume.Offset(parameters.Offset);

        if (parameters.SmoothingIterations > 0)
          sdfVolume.Smooth(Volume.SmoothType.Laplacian, parameters.SmoothingIterations, 1, token);

        var adaptivy = parameters.PolygonOptimization * .002;

        var resultMesh = sdfVolume.ToMesh(0, adaptivy);
        TransformMeshOrigin(ref resultMesh, true);

        return resultMesh ?? null;
      }
      catch
      {
        return null;
      }
    }


    private Mesh MergeMeshes(IEnumerable<Mesh> meshes)
    {
      var result=new Mesh();
      foreach (Mesh mesh in meshes)
      {
        result.Append(mesh);
      }

      return result;
    }

    private void TransformMeshOrigin(ref Mesh inputMesh, bool reset)
    {
      // A null mesh is ignored in both directions.
      if (inputMesh == null) return;

      // Reset moves from the wrap area to the world position
      if (reset)
      {
        // Reset only moves the mesh back and never clears the stored translation.
        if (m_wrap_transform != Vector3d.Unset)
          inputMesh.Translate(-1 * m_wrap_transform);
        return;
      }

      // Once a translation is stored, the input is not recentered again.
      if (m_wrap_transform != Vector3d.Unset) return;

      BoundingBox bbox = inputMesh.GetBoundingBox(true);
      // MakeValid swaps any reversed min/max corners before the center is taken.
      bbox.MakeValid();
      // Origin minus center: a center of (10,-4,2) gives (-10,4,-2).
      m_wrap_transform = Point3d.Subtract(Point3d.Origin, bbox.Center);

      inputMesh.Translate(m_wrap_transform);
    }

    private void TransformMeshOrigin(ref PointCloud pointCloud, bool reset)
    {
      if (pointCloud == null) return;

      // Reset moves from the wrap area to the world position
      if (reset)
      {
        if (m_wrap_transform != Vector3d.Unset)
          pointCloud.Translate(-1 * m_wrap_transform);
        return;
      }

      // Same rule as the mesh overload: an already stored translation is reused and the cloud is
      // left in place.
      if (m_wrap_transform != Vector3d.Unset) return;

      BoundingBox bbox = pointCloud.GetBoundingBox(true);
      bbox.MakeValid();
      m_wrap_transform = Point3d.Subtract(Point3d.Origin, bbox.Center);

      pointCloud.Translate(m_wrap_transform);
    }

    

    private List<GeometryBase> TransformGeometryBaseOrigin(IEnumerable<GeometryBase> geometryBases, bool reset)
    {
      if (geometryBases == null) return null;

      var geometryBase = geometryBases.ToList();
      // Reset moves from the wrap area to the world position
      if (reset)
      {
        // Returns null, leaving the geometry unmoved, when either stored value is Unset.
        if (m_wrap_transform == Vector3d.Unset || m_selected_objects_center == Point3d.Unset) return null;

        foreach (GeometryBase geo in geometryBase)
          geo.Translate(-1 * m_wrap_transform);

        return geometryBase;
      }

      BoundingBox bbox = BoundingBox.Unset;
      IEnumerable<BoundingBox>
        boundingBoxes = geometryBase.Select(geo => geo.GetBoundingBox(Plane.WorldXY));
      foreach (BoundingBox box in boundingBoxes)
      {
        box.MakeValid();

        if (!box.IsValid) continue;

        bbox.Union(box);
      }

      bbox.MakeValid();
      // When no box is valid, nothing is stored or moved and null is returned.
      if (!bbox.IsValid) return null;

      // Unlike the mesh and point cloud helpers, this replaces any translation already stored.
      m_wrap_transform = Point3d.Subtract(Point3d.Origin, bbox.Center);

      foreach (var geo in geometryBase)
        geo.Translate(m_wrap_transform);

      return geometryBase;

    }

    private Mesh ProcessInputGeometry(IEnumerable<GeometryBase> geometryBases, ShrinkWrapParameters parameters, MeshingParameters meshingParameters, out PointCloud pointCloud)
    {
      try
      {
        var mesh = new Mesh();

        var targetPoints = new List<Point3d>();

        // Starts empty, so a successful call always returns a non-null cloud.
        pointCloud = new PointCloud();

        var geometryBase = geometryBases.ToList();

        foreach (var geo in geometryBase)
        {
          switch (geo.ObjectType)
          {
            case Rhino.DocObjects.ObjectType.Brep:
              var brepMesh = GetBrepMeshes(geo, parameters.FillHolesInInputObjects, meshingParameters);
              if (brepMesh != null)
                mesh.Append(brepMesh);
              break;

            case Rhino.DocObjects.ObjectType.Extrusion:
              var extrusionMeshes = GetExtrusionMeshes(geo, parameters.FillHolesInInputObjects, meshingParameters);
              if (extrusionMeshes != null)
                mesh.Append(extrusionMeshes);
              break;

            case Rhino.DocObjects.ObjectType.SubD:
              var subDMeshes = GetSubDMeshes(geo, parameters.FillHolesInInputObjects);
              if (subDMeshes != null)
                mesh.Append(subDMeshes);
              break;

            case Rhino.DocObjects.ObjectType.PointSet:
              // Without inflation, a point cloud adds only vertices (no faces) to the mesh; with
              // inflation, it is merged into the cloud instead.
              if (!parameters.InflateVerticesAndPoints)
              {
                var pointCloudGeo = GetPointCloudVertexMesh(geo);
                if (pointCloudGeo != null)
                  mesh.Append(pointCloudGeo);
              }
              else
                if (geo is PointCloud pointSet)
                  pointCloud.Merge(pointSet);
              break;

            case Rhino.DocObjects.ObjectType.Point:
              // Each point is recorded in both lists; the flag decides below which list is used.
              if (geo is Point point)
              {
                targetPoints.Add(point.Location);
                pointCloud.Add(point.Location);
              }
              break;

            case Rhino.DocObjects.ObjectType.Mesh:
              if (geo is Mesh meshObj)
              {
                // CleanUpMesh fills, flips and culls the given mesh itself, so the caller's mesh
                // object is changed.
                var processedMesh = CleanUpMesh(new[] { meshObj }, parameters.FillHolesInInputObjects);
                if (processedMesh != null)
                  mesh.Append(processedMesh);
              }
              break;
          }
        }

        // if have points, that are not combined in point cloud, make mesh with duplicate unwelded vertices
        if (targetPoints.Any() && !parameters.InflateVerticesAndPoints)
        {
          var unweldedPoints = new Mesh();
          unweldedPoints.Vertices.AddVertices(targetPoints);
          unweldedPoints.Vertices.CombineIdentical(false, false);   // this is bad, but closest point needs a welded mesh

          mesh.Append(unweldedPoints);
        }

        // With inflation, every vertex from breps, SubDs and meshes becomes a cloud point. A
        // cube's 8 corners, for example, become 8 spheres.
        if (parameters.InflateVerticesAndPoints && mesh.Vertices.Any())
        {
          pointCloud.AddRange(mesh.Vertices.ToPoint3dArray());
        }

        return mesh;
      }
      catch
      {
        // On any exception, both outputs are null.
        pointCloud = null;
        return null;
      }
    }

    private Mesh GetBrepMeshes(GeometryBase geo, bool fillHoles, MeshingParameters meshingParameters)
    {
      if (geo is not Brep brep) return null;

      if (!brep.IsValid) return null;

      var brepMeshes = Mesh.CreateFromBrep(brep, meshingParameters);
      var processedMesh = CleanUpMesh(brepMeshes, fillHoles);
      return processedMesh;
    }

    private Mesh GetExtrusionMeshes(GeometryBase geo, bool fillHoles, MeshingParameters meshingParameters)
    {
      if (geo is not Extrusion extrusion) return null;

      var brep = extrusion.ToBrep();

      if (brep == null || !brep.IsValid) return null;

      var extrusionMeshes = Mesh.CreateFromBrep(extrusion.ToBrep(), meshingParameters);

      return CleanUpMesh(extrusionMeshes, fillHoles);
    }

    private Mesh GetSubDMeshes(GeometryBase geo, bool fillHoles)
    {
      if (geo is not SubD subDGeo) return null;

      Mesh subDTempMesh = Mesh.CreateFromSubD(subDGeo, 3);

      return CleanUpMesh(new[] { subDTempMesh }, fillHoles);
    }

    private Mesh GetPointCloudVertexMesh(GeometryBase geo)
    {
      if (geo is not PointCloud pointCloudGeo) return null;

      Mesh pointCloudMesh = new Mesh();
      // Vertices only, with no faces.
      pointCloudMesh.Vertices.AddVertices(pointCloudGeo.GetPoints());

      return pointCloudMesh;
    }

    public static Mesh CleanUpMesh(IEnumerable<Mesh> meshes, bool fillHoles)
    {
      Mesh cleanedUpMesh = new Mesh();

      foreach (var mesh in meshes)
      {
        // Holes are filled only in valid open meshes when requested. The mesh passed in is
        // modified.
        if (mesh.IsValid && !mesh.IsClosed && fillHoles)
          mesh.FillHoles();

        // -1 marks a closed mesh whose normals point inward. It is flipped so the signed field
        // sees its interior as inside.
        if (mesh.SolidOrientation() == -1)
          mesh.Flip(true, true, true);


        // With both flags false, vertices merge only when their normals and other per-vertex data
        // also match.
        mesh.Vertices.CombineIdentical(false, false);
        // clean up unused vertices
        mesh.Vertices.CullUnused();
        // remove degenerate Faces (Vertex indices not all different)
        mesh.Faces.CullDegenerateFaces();

        // remove Faces with no area (collapsed triangle)
        int removed = 0;
        // The removed count is not used.
        mesh.Faces.RemoveZeroAreaFaces(ref removed);

        cleanedUpMesh.Append(mesh);
      }

      // The heal tolerance is 100 times the document's absolute tolerance, so 0.001 gives 0.1.
      // This requires an active document, because ActiveDoc is dereferenced without a check.
      var tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 100;
      // Joins naked edges lying within tol of each other across the appended parts.
      cleanedUpMesh.HealNakedEdges(tol);

      // The returned mesh contains only triangles.
      cleanedUpMesh.Faces.ConvertQuadsToTriangles();

      return cleanedUpMesh;
    }

  }
}
