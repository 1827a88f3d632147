/*
 * Runs a script-style command that keeps only the region shared by two picked meshes. It does this
 * by converting each mesh to a volume with one set of voxel size and band widths and intersecting
 * the two volumes. The intersection is meshed back using the iso value and adaptivity. The meshes
 * are picked one at a time, and only then are the volume settings requested. The output mesh
 * copies the first pick's attributes without groups and is selected. A cancelled prompt returns
 * that prompt's result, and a null at any stage returns Failure silently, with the document
 * unchanged.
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
    public class TestVDBBooleanIntersection : Command
    {
        public override string EnglishName => "TestVDBBooleanIntersection";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select first mesh");
            go.GeometryFilter = ObjectType.Mesh;
            go.Get();
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }
            // The first pick's object is held because its attributes, not the second's, are copied
            // onto the intersection.
            ObjRef first_ref = go.Object(0);
            var first_object = first_ref.Object();
            Mesh first_mesh = first_ref.Mesh();
            if (first_object == null || first_mesh == null)
            {
                return Result.Failure;
            }

            go.SetCommandPrompt("Select second");
            // With preselection off, the first mesh, which is still selected, is not accepted
            // automatically as the second operand, and the first pick stays highlighted while the
            // second is chosen.
            go.EnablePreSelect(false, true);
            go.DeselectAllBeforePostSelect = false;
            go.Get();
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }
            Mesh second_mesh = go.Object(0).Mesh();
            if (second_mesh == null)
            {
                return Result.Failure;
            }

            var p = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = p.Get();
            if (rc != Result.Success)
            {
                return rc;
            }

            // Both meshes use identical voxel size and band widths, so the two volumes are built
            // on the same spacing before they are combined.
            Volume volume_first = Volume.CreateFromMesh(first_mesh, p.VoxelSize, p.ExteriorBandWidth, p.InteriorBandWidth);
            Volume volume_second = Volume.CreateFromMesh(second_mesh, p.VoxelSize, p.ExteriorBandWidth, p.InteriorBandWidth);

            if (volume_first == null || volume_second == null)
            {
                return Result.Failure;
            }

            // Only the region inside both volumes remains, so inputs that do not overlap cannot
            // give a shared region.
            Volume result = Volume.CreateFromBooleanIntersection(volume_first, volume_second);
            if (result == null)
            {
                return Result.Failure;
            }

            Mesh resultMesh = result.ToMesh(p.IsoValue, p.Adaptivity);
            if (resultMesh == null)
            {
                return Result.Failure;
            }

            // The copied attributes keep the result on the first object's layer, and removing
            // groups keeps it out of any group the input belonged to.
            ObjectAttributes att = first_object.Attributes.Duplicate();
            att.RemoveFromAllGroups();
            Guid id = doc.Objects.AddMesh(resultMesh, att);

            // Selecting only happens after a non-empty Guid and a successful lookup, so a failed
            // add ends the command without selecting anything.
            if (Guid.Empty != id)
            {
                RhinoObject obj = doc.Objects.FindId(id);
                if (obj != null)
                {
                    obj.Select(true);
                }
            }

            doc.Views.Redraw();
            
            return Result.Success;
        }
    }
}
