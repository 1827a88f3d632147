/*
 * Runs a script-style command that remeshes each picked mesh separately by converting it to a
 * volume and meshing that volume again. The volume settings are read once, and the same voxel
 * size, band widths, iso value and adaptivity are then used for every object. Each result copies
 * its source's attributes without groups and is selected. A preselected source is deselected so
 * that only the new meshes remain selected. A null at any stage stops the loop with Failure.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace ShrinkWrap.Tests
{
    /// <summary>
    /// Test command to remesh mesh objects through a volume
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class TestVDBRemesh : Command
    {
        public override string EnglishName => "TestVDBRemesh";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select meshes");
            go.GeometryFilter = ObjectType.Mesh;
            // A minimum of 1 and a maximum of 0 allow any number of meshes, with at least one
            // required.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }

            // Settings are requested after the selection and before the loop, so one prompt covers
            // all objects.
            var p = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = p.Get();
            if (rc != Result.Success)
            {
                return rc;
            }

            foreach (var obj_ref in go.Objects())
            {
                var input_object = obj_ref.Object();
                Mesh input_mesh = obj_ref.Mesh();
                // Returning here ends the whole command, and results already added for earlier
                // objects stay in the document.
                if (input_object == null || input_mesh == null)
                {
                    return Result.Failure;
                }

                Volume volume = Volume.CreateFromMesh(input_mesh, p.VoxelSize, p.ExteriorBandWidth, p.InteriorBandWidth);
                if (volume == null)
                {
                    return Result.Failure;
                }

                Mesh resultMesh = volume.ToMesh(p.IsoValue, p.Adaptivity);
                if (resultMesh == null)
                {
                    return Result.Failure;
                }

                // Each result takes a copy of its own source's attributes, so it lands on that
                // source's layer rather than on one shared layer.
                ObjectAttributes att = input_object.Attributes.Duplicate();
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

                // This check runs inside the loop, so each preselected source is deselected right
                // after its replacement is added.
                if (go.ObjectsWerePreselected)
                {
                    input_object.Select(false);
                }
            }

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
