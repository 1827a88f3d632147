/*
 * Runs a script-style command that builds a mesh around picked point objects. It gathers the
 * location of each selected point, reads the volume settings, and builds a volume from the points.
 * That volume is then turned into a mesh with the iso value and adaptivity, and the mesh is added
 * with default attributes and left unselected. An empty point list returns Nothing, while a null
 * volume or mesh returns Failure.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace ShrinkWrap.Tests
{
    /// <summary>
    /// Test command for creating mesh shrink wrap from a set of points
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class TestVDBPoints : Command
    {
        public override string EnglishName => "TestVDBPoints";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select points");
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Point;
            // A minimum of 1 and a maximum of 0 mean at least one point is needed and there is no
            // upper limit.
            go.GetMultiple(1,0);
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }

            List<Point3d> point_list = new List<Point3d>(); 
            foreach (var obj_ref in go.Objects())
            {
                // A reference that does not resolve to a point is skipped rather than ending the
                // command.
                var point = obj_ref.Point();
                if (point != null)
                {
                    point_list.Add(point.Location);
                }
            }

            // Result.Nothing is returned here instead of Failure when no location was gathered.
            if (point_list.Count == 0)
            {
                return Result.Nothing;
            }

            var p = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = p.Get();
            if (rc != Result.Success)
            {
                return rc;
            }

            // Only the interior band width is passed here, together with the literal 3.0 and the
            // voxel size.
            Volume volume = Volume.CreateFromPoints(point_list, 3.0, p.VoxelSize, p.InteriorBandWidth);
            if (volume == null)
            {
                return Result.Failure;
            }

            Mesh mesh = volume.ToMesh(p.IsoValue, p.Adaptivity);
            if (mesh == null)
            {
                return Result.Failure;
            }
            // The mesh is added without attributes or selection, so it goes onto the document's
            // current layer.
            doc.Objects.AddMesh(mesh);
            
            doc.Views.Redraw();
            
            return Result.Success;
        }
    }
}
