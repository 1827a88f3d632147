/*
 * Hidden Rhino test commands that exercise the plugin's voxel `Volume` operations. One command
 * stores a Mac mode flag in the plugin settings. The three boolean commands each take two meshes
 * and read `VolumeParameters` from the plugin settings. Each then converts both meshes to volumes
 * on background tasks while `GetCancel` waits and lets Esc cancel them, combines the volumes, and
 * meshes the result at `IsoValue` and `Adaptivity`. That mesh replaces the first object, and the
 * second object is deleted. The other two commands build a volume from points as a new mesh, or
 * round-trip each selected mesh through a volume and replace it in place.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace ShrinkWrap.Tests
{
    [CommandStyle(Style.Hidden)]
    public class TestShrinkWrapMac : Command
    {
        public override string EnglishName => $"{nameof(TestShrinkWrapMac)}";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The toggle starts at Off on every run, so the prompt does not reflect the value
            // stored by an earlier run.
            var opt2 = new OptionToggle(false, "Off", "On");

            var go = new GetOption();
            go.SetCommandPromptDefault("Select option");
            go.AddOptionToggle("Mac", ref opt2);

            // The result of `Get` is not examined, so the toggle's value at this moment is written
            // whichever way the prompt ends.
            go.Get();

            ShrinkWrapPlugin.Instance.Settings.SetBool("MacMode", opt2.CurrentValue);

            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestVolumeBooleanDifference : Command
    {
        public override string EnglishName => $"{nameof(TestVolumeBooleanDifference)}";

        /// <summary>
        /// Target goes in slot 0 and cutter in slot 1 of each two-element array; the slot order
        /// decides which mesh is subtracted from which.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Pick First Mesh
            var objRef = new RhinoObject[2];
            var meshes = new Mesh[2];

            var go = new GetObject();
            go.SetCommandPrompt("Select mesh to subtract from");
            go.GeometryFilter = ObjectType.Mesh;
            go.Get();
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // `Object()` supplies the document object whose Id is replaced or which is deleted at
            // the end, and `Mesh()` supplies the geometry that is voxelized.
            objRef[0] = go.Object(0).Object();
            meshes[0] = go.Object(0).Mesh();

            if (objRef[0] == null || meshes[0] == null)
                return Result.Failure;

            // Pick Second Mesh
            go.SetCommandPrompt("Select mesh to subtract with");
            // Preselection is turned off for the second pick so the mesh just picked is not taken
            // again at once, and `DeselectAllBeforePostSelect` is false so it stays selected while
            // the cutter is chosen.
            go.EnablePreSelect(false, true);
            go.DeselectAllBeforePostSelect = false;
            go.Get();
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            objRef[1] = go.Object(0).Object();
            meshes[1] = go.Object(0).Mesh();

            if (objRef[1] == null || meshes[1] == null)
                return Result.Failure;

            // The voxel size, band widths, iso value and adaptivity are seeded from the plugin
            // settings; `Get` lets the user change them, and any non-success result ends the
            // command before any work starts.
            var vp = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = vp.Get(null);
            if (rc != Result.Success)
                return rc;

            var tasks = new System.Threading.Tasks.Task<Volume>[2];

            var gc = new GetCancel();
            gc.SetCommandPrompt("Unioning meshes. Press Esc to cancel");
            gc.ProgressReporting = false;

            for (int i = 0; i < 2; i++)
            {
                // The mesh is copied into a local inside the loop because the loop variable `i` is
                // shared by all closures; reading `meshes[i]` inside the lambda could see `i == 2`
                // and go out of range.
                var mesh = meshes[i];
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    // Both tasks share `gc.Token`, so a single Esc cancels both conversions.
                    return Volume.CreateFromMesh(mesh, vp.VoxelSize, vp.ExteriorBandWidth, vp.InteriorBandWidth, Volume.MeshToVolumeFlags.None, gc.Token);
                });
                tasks[i] = task;
            }

            // `WaitAll` blocks until both tasks end or the user cancels, and a non-success result
            // ends the command before the document is touched.
            rc = gc.WaitAll(tasks, doc);
            if (rc != Result.Success)
                return rc;

            var volumes = new Volume[2];
            for (int i = 0; i < 2; i++)
            {
                // Only tasks that ran to completion contribute a volume; faulted or cancelled
                // tasks leave a null slot, which the next loop turns into `Failure`.
                if (tasks[i] != null && tasks[i].Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    volumes[i] = tasks[i].Result;
            }

            for (int i = 0; i < 2; i++)
            {
                if (volumes[i] == null)
                    return Result.Failure;
            }

            // The operand order is fixed: `volumes[1]` is removed from `volumes[0]`.
            var unionedVolume = Volume.CreateFromBooleanDifference(volumes[0], volumes[1]);
            if (unionedVolume == null)
            {
                RhinoApp.WriteLine("Unable to compute difference.");
                return Result.Failure;
            }

            var mesh0 = unionedVolume.ToMesh(vp.IsoValue, vp.Adaptivity);
            if (mesh0 == null)
                return Result.Failure;

            // The result keeps the first object's Id through `Replace`, and the cutter object is
            // removed from the document.
            doc.Objects.Replace(objRef[0].Id, mesh0);
            doc.Objects.Delete(objRef[1]);

            doc.Views.Redraw();

            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestVolumeBooleanIntersection : Command
    {
        public override string EnglishName => $"{nameof(TestVolumeBooleanIntersection)}";

        /// <summary>
        /// Same pipeline as the difference command, but it keeps only the region common to both
        /// volumes; the result still replaces the first picked object.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Pick First Mesh
            var objRef = new RhinoObject[2];
            var meshes = new Mesh[2];

            var go = new GetObject();
            go.SetCommandPrompt("Select first mesh to intersect");
            go.GeometryFilter = ObjectType.Mesh;
            go.Get();
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            objRef[0] = go.Object(0).Object();
            meshes[0] = go.Object(0).Mesh();

            if (objRef[0] == null || meshes[0] == null)
                return Result.Failure;

            // Pick Second Mesh
            go.SetCommandPrompt("Select second to intersect");
            // As in the difference command, preselection is disabled for the second pick and the
            // first pick stays selected.
            go.EnablePreSelect(false, true);
            go.DeselectAllBeforePostSelect = false;
            go.Get();
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            objRef[1] = go.Object(0).Object();
            meshes[1] = go.Object(0).Mesh();

            if (objRef[1] == null || meshes[1] == null)
                return Result.Failure;

            var vp = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = vp.Get(null);
            if (rc != Result.Success)
                return rc;

            var tasks = new System.Threading.Tasks.Task<Volume>[2];

            var gc = new GetCancel();
            gc.SetCommandPrompt("Unioning meshes. Press Esc to cancel");
            gc.ProgressReporting = false;

            for (int i = 0; i < 2; i++)
            {
                // A per-iteration copy is needed so each task captures its own mesh rather than
                // the shared loop index.
                var mesh = meshes[i];
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    return Volume.CreateFromMesh(mesh, vp.VoxelSize, vp.ExteriorBandWidth, vp.InteriorBandWidth, Volume.MeshToVolumeFlags.None, gc.Token);
                });
                tasks[i] = task;
            }

            rc = gc.WaitAll(tasks, doc);
            if (rc != Result.Success)
                return rc;

            var volumes = new Volume[2];
            for (int i = 0; i < 2; i++)
            {
                // A null slot left here by a failed or cancelled task makes the whole command
                // return `Failure`.
                if (tasks[i] != null && tasks[i].Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    volumes[i] = tasks[i].Result;
            }

            for (int i = 0; i < 2; i++)
            {
                if (volumes[i] == null)
                    return Result.Failure;
            }

            var unionedVolume = Volume.CreateFromBooleanIntersection(volumes[0], volumes[1]);
            if (unionedVolume == null)
            {
                RhinoApp.WriteLine("Unable to compute intersection.");
                return Result.Failure;
            }

            var mesh0 = unionedVolume.ToMesh(vp.IsoValue, vp.Adaptivity);
            if (mesh0 == null)
                return Result.Failure;

            // The first picked mesh is overwritten in place by the intersection and the second is
            // deleted.
            doc.Objects.Replace(objRef[0].Id, mesh0);
            doc.Objects.Delete(objRef[1]);

            doc.Views.Redraw();

            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestVolumeBooleanUnion : Command
    {
        public override string EnglishName => $"{nameof(TestVolumeBooleanUnion)}";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Select two meshes to union");
            go.GeometryFilter = ObjectType.Mesh;
            // `GetMultiple(2, 2)` requires exactly two meshes in one selection, so preselected
            // meshes are accepted here, unlike the two-step pick in the other boolean commands.
            go.GetMultiple(2, 2);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // Index 0 is whichever mesh `go` reports first; that object receives the union and the
            // other one is deleted.
            var objRef = new RhinoObject[] { go.Object(0).Object(), go.Object(1).Object() };

            var meshes = new Mesh[] { go.Object(0).Mesh(), go.Object(1).Mesh() };

            for (int i = 0; i < 2; i++)
            {
                if (objRef[i] == null || meshes[i] == null)
                    return Result.Failure;
            }

            var vp = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = vp.Get(null);
            if (rc != Result.Success)
                return rc;

            var tasks = new System.Threading.Tasks.Task<Volume>[2];

            var gc = new GetCancel();
            gc.SetCommandPrompt("Unioning meshes. Press Esc to cancel");
            for (int i = 0; i < 2; i++)
            {
                // Capturing a local rather than `meshes[i]` keeps each task bound to its own mesh.
                var mesh = meshes[i];
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    return Volume.CreateFromMesh(mesh, vp.VoxelSize, vp.ExteriorBandWidth, vp.InteriorBandWidth, Volume.MeshToVolumeFlags.None, gc.Token);
                });
                tasks[i] = task;
            }

            rc = gc.WaitAll(tasks, doc);
            if (rc != Result.Success)
                return rc;

            var volumes = new Volume[2];
            for (int i = 0; i < 2; i++)
            {
                if (tasks[i] != null && tasks[i].Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    volumes[i] = tasks[i].Result;
            }

            for (int i = 0; i < 2; i++)
            {
                if (volumes[i] == null)
                    return Result.Failure;
            }

            // Union is symmetric, so the order of `volumes[0]` and `volumes[1]` affects only which
            // object survives in the document.
            var unionedVolume = Volume.CreateFromBooleanUnion(volumes[0], volumes[1]);
            if (unionedVolume == null)
            {
                RhinoApp.WriteLine("Unable to compute union.");
                return Result.Failure;
            }

            var mesh0 = unionedVolume.ToMesh(vp.IsoValue, vp.Adaptivity);
            if (mesh0 == null)
                return Result.Failure;

            doc.Objects.Replace(objRef[0].Id, mesh0);
            doc.Objects.Delete(objRef[1]);

            doc.Views.Redraw();

            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestVolumePoints : Command
    {
        public override string EnglishName => $"{nameof(TestVolumePoints)}";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Select points");
            // Both point objects and point clouds are accepted, with at least one object and no
            // upper limit.
            go.GeometryFilter = ObjectType.Point | ObjectType.PointCloud;
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            var points = new List<Point3d>();
            foreach (var objRef in go.Objects())
            {
                // `Point()` is checked first and the point cloud only when it is null, so each
                // selected object contributes either one location or all of its cloud's points.
                var point = objRef.Point();
                if (point != null)
                {
                    points.Add(point.Location);
                }
                else
                {
                    var pc = objRef.PointCloud();
                    if (pc != null)
                    {
                        points.AddRange(pc.GetPoints());
                    }
                }
            }

            // `Nothing` is returned when the selection yielded no coordinates, before any
            // parameters are asked for.
            if (points.Count == 0)
                return Result.Nothing;

            var vp = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = vp.Get(null);
            if (rc != Result.Success)
                return rc;

            var gc = new GetCancel();
            gc.SetCommandPrompt("Meshing points. Press Esc to cancel");

            // A single background task builds the volume from all collected points using the voxel
            // size and interior band width; the exterior band width is not passed.
            var task = System.Threading.Tasks.Task.Run(() => { return Volume.CreateFromPoints(points, 1.0, vp.VoxelSize, vp.InteriorBandWidth, gc.Token); });
            rc = gc.Wait(task, doc);
            // When the wait is cancelled or the volume or mesh comes back null, nothing is added,
            // yet the command still redraws and returns `Success`.
            if (rc == Result.Success)
            {
                var volume = task.Result;
                if (volume != null)
                {
                    var mesh = volume.ToMesh(vp.IsoValue, vp.Adaptivity);
                    if (mesh != null)
                    {
                        doc.Objects.AddMesh(mesh);
                    }
                }
            }

            doc.Views.Redraw();

            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class TestVolumeRemesh : Command
    {
        public override string EnglishName => $"{nameof(TestVolumeRemesh)}";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Select meshes to remesh");
            go.GeometryFilter = ObjectType.Mesh;
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();


            // Parameters are requested before the selected objects are read, so cancelling here
            // leaves the selection unused.
            var vp = new VolumeParameters(ShrinkWrapPlugin.Instance.Settings);
            var rc = vp.Get(null);
            if (rc != Result.Success)
                return rc;

            var objectCount = go.ObjectCount;
            var rhinoObjects = new RhinoObject[objectCount];
            var meshes = new Mesh[objectCount];
            for (int i = 0; i < objectCount; i++)
            {
                var rhinoObject = go.Object(i).Object();
                var mesh = go.Object(i).Mesh();
                // Any selected item without both a document object and a mesh aborts the whole
                // command before any task starts.
                if (rhinoObject == null || mesh == null)
                    return Result.Failure;

                rhinoObjects[i] = rhinoObject;
                meshes[i] = mesh;
            }

            // One conversion task per selected mesh, all sharing one cancel token.
            var tasks = new System.Threading.Tasks.Task<Volume>[objectCount];

            var gc = new GetCancel();
            gc.SetCommandPrompt("Remeshing. Press Esc to cancel");

            for (int i = 0; i < objectCount; i++)
            {
                var mesh = meshes[i];
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    return Volume.CreateFromMesh(mesh, vp.VoxelSize, vp.ExteriorBandWidth, vp.InteriorBandWidth, Volume.MeshToVolumeFlags.None, gc.Token);
                });
                tasks[i] = task;
            }

            rc = gc.WaitAll(tasks, doc);
            if (rc != Result.Success)
                return rc;

            var volumes = new Volume[objectCount];
            for (int i = 0; i < objectCount; i++)
            {
                if (tasks[i] != null && tasks[i].Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    volumes[i] = tasks[i].Result;
            }

            for (int i = 0; i < objectCount; i++)
            {
                // Meshes whose conversion failed are left unchanged while the others are still
                // replaced, so a run can finish with only part of the selection remeshed.
                if (volumes[i] != null)
                {
                    var mesh = volumes[i].ToMesh(vp.IsoValue, vp.Adaptivity);
                    if (mesh != null)
                    {
                        doc.Objects.Replace(rhinoObjects[i].Id, mesh);
                    }
                }
            }

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
