/*
 * Runs a script-style command that subtracts one picked mesh from another through volumes: it asks
 * for the mesh to subtract from, then the mesh to subtract with, then the volume settings. Both
 * meshes become volumes built with the same voxel size and band widths. The volumes are
 * differenced, and the result is turned back into a mesh using the iso value and adaptivity. The
 * new mesh gets a copy of the first object's attributes, without its groups, and is left selected.
 * A cancelled prompt returns that prompt's own result, and any null step returns Failure before
 * anything is added to the document.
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
    public class TestVDBBooleanDifference : Command
    {
        public override string EnglishName => "TestVDBBooleanDifference";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The same GetObject serves both prompts, so go.Object(0) always refers to the pick
            // made most recently.
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select meshes to subtract from");
            go.GeometryFilter = ObjectType.Mesh;
            go.Get();
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }
            // The RhinoObject is kept next to its mesh because the result later copies its
            // attributes.
            ObjRef first_ref = go.Object(0);
            var first_object = first_ref.Object();
            Mesh first_mesh = first_ref.Mesh();
            if (first_object == null || first_mesh == null)
            {
                return Result.Failure;
            }

            go.SetCommandPrompt("Select meshes to subtract with");
            // Turning preselection off for the second pick keeps the still-selected first mesh
            // from being taken at once as the subtracting operand, and keeping the selection
            // avoids clearing that highlight.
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

            // Parameters start from the plugin's shared settings, and a result other than Success
            // from p.Get() is passed straight back.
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

            // Argument order sets the direction: the second volume is removed from the first, so
            // swapping them subtracts the other way.
            Volume result = Volume.CreateFromBooleanDifference(volume_first, volume_second);
            if (result == null)
            {
                RhinoApp.WriteLine("Unable to compute volumen Boolean difference.");
                return Result.Failure;
            }

            Mesh resultMesh = result.ToMesh(p.IsoValue, p.Adaptivity);
            if (resultMesh == null)
            {
                RhinoApp.WriteLine("Unable to compute mesh from volume.");
                return Result.Failure;
            }

            // Duplicating gives the result the first object's layer and display attributes as its
            // own copy, and clearing groups stops it from joining the input's groups.
            ObjectAttributes att = first_object.Attributes.Duplicate();
            att.RemoveFromAllGroups();
            Guid id = doc.Objects.AddMesh(resultMesh, att);

            // An empty Guid means AddMesh added nothing, so there is no object to select.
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
