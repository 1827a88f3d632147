/*
 * Runs a script-style command that merges exactly two meshes through volumes. One prompt collects
 * both meshes, the volume settings are read, and each mesh is converted with the same voxel size
 * and band widths. The two volumes are unioned and the result is meshed back with the iso value
 * and adaptivity. The output copies the first mesh's attributes without groups and is selected. If
 * the inputs were preselected, they are deselected so that only the result stays selected. A
 * cancelled prompt returns its own result, and any null returns Failure.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

// Note, this is only temporarily to quickly test booleans
namespace ShrinkWrap.Tests
{
    /// <summary>
    /// Test command for mesh booleans
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class TestVDBBooleanUnion : Command
    {
        public override string EnglishName => "TestVDBBooleanUnion";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select two meshes to union");
            go.GeometryFilter = ObjectType.Mesh;
            // Minimum and maximum are both 2, so the pick ends only with exactly two meshes, and
            // indices 0 and 1 are always filled on Success.
            go.GetMultiple(2,2);
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }
            RhinoObject first_object = go.Object(0).Object();
            Mesh first_mesh = go.Object(0).Mesh();
            RhinoObject second_object = go.Object(1).Object();
            Mesh second_mesh = go.Object(1).Mesh();

            // All four lookups are checked together, because the two objects supply attributes and
            // selection state and the two meshes supply geometry.
            if (first_object == null || first_mesh == null || second_object == null || second_mesh == null)
            {
                return Result.Failure;
            }

            var p = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = p.Get();
            if (rc != Result.Success)
            {
                return rc;
            }

            Volume volume_first = Volume.CreateFromMesh(first_mesh, p.VoxelSize, p.ExteriorBandWidth, p.InteriorBandWidth);
            Volume volume_second = Volume.CreateFromMesh(second_mesh, p.VoxelSize, p.ExteriorBandWidth, p.InteriorBandWidth);
            if (volume_first == null || volume_second == null)
            {
                return Result.Failure;
            }

            // A union is the same whichever volume comes first, but the attributes still come from
            // the object at index 0.
            Volume result = Volume.CreateFromBooleanUnion(volume_first, volume_second);
            if (result == null)
            {
                return Result.Failure;
            }

            Mesh resultMesh = result.ToMesh(p.IsoValue, p.Adaptivity);
            if (resultMesh == null)
            {
                return Result.Failure;
            }

            // A duplicate is taken so the new mesh shares the first object's layer and display
            // without sharing its instance, and clearing groups keeps it out of the input's
            // groups.
            ObjectAttributes att = first_object.Attributes.Duplicate();
            att.RemoveFromAllGroups();
            Guid id = doc.Objects.AddMesh(resultMesh, att);

            if (Guid.Empty != id)
            {
                RhinoObject obj = doc.Objects.FindId(id);
                if (obj != null)
                {
                    obj.Select(true);
                }
            }

            // Deselect input objects if they were preselected
            if (go.ObjectsWerePreselected)
            {
                first_object.Select(false);
                second_object.Select(false);
            }

            // Redrawing once after the add, select and deselect steps makes all of these changes
            // visible together.
            doc.Views.Redraw();
            
            return Result.Success;
        }
    }
}
