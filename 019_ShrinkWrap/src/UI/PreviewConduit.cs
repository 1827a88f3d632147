/*
 * Display conduit that previews a mesh. Assigning `DisplayMesh` refreshes the `BoundingBox` used
 * for view extents. The mesh is drawn in the pre-draw pass, opaque and emissive beneath the scene,
 * when `InputBoundingBox` has a larger area than the preview. Otherwise it is drawn in the
 * post-draw pass, semi-transparent over the scene unless the input objects are hidden.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace ShrinkWrap.UI
{
    internal class PreviewConduit : DisplayConduit
    {
        private Mesh m_display_mesh;
        public bool HideInputObjects { get; set; }

        public Mesh DisplayMesh
        {
            get => m_display_mesh;
            set
            {
                m_display_mesh = value;

                // A null or invalid mesh is stored but leaves the previous `BoundingBox`
                // unchanged.
                if (m_display_mesh == null || !m_display_mesh.IsValid) return;

                BoundingBox = m_display_mesh.GetBoundingBox(true);
                BoundingBox.MakeValid();
            }
        }

        public BoundingBox InputBoundingBox { get; set; } = BoundingBox.Unset;
        public BoundingBox BoundingBox { get; set; }
        public VolumeSettings VolumeSettings { get; set; } = new VolumeSettings();

        private DisplayMaterial Material { get; set; } = new DisplayMaterial
        {
            Diffuse = Color.White,
            Specular = Color.White,
            Transparency = 0.0,
            Shine = 0.5
        };

        private DisplayMaterial MaterialTransparent { get; set; } = new DisplayMaterial
        {
            Diffuse = Color.White,
            Specular = Color.White,
            Transparency = 0.5,
            Shine = 0.5
        };

        private DisplayMaterial MaterialPreDraw { get; set; } = new DisplayMaterial
        {
            Emission = Color.White,
            Diffuse = Color.White,
            Specular = Color.White,
            Transparency = 0.0,
            IsTwoSided = true,
            Shine = 0.0
        };

        public bool DrawMeshWires { get; set; } = true;

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // Adding the preview's box keeps the mesh from being clipped when it extends past the
            // document objects.
            e.IncludeBoundingBox(BoundingBox);
            base.CalculateBoundingBox(e);
        }

        /// <summary>
        /// Compares box areas: if the inputs enclose more area than the preview, the preview is
        /// assumed to sit inside them and is drawn first.
        /// </summary>
        private bool UsePreDrawObjects() => InputBoundingBox.Area > BoundingBox.Area;

        protected override void PreDrawObjects(DrawEventArgs e)
        {
            if (DisplayMesh == null)
            {
                base.PreDrawObjects(e);
                return;
            }

            if (!UsePreDrawObjects())
            {
                base.PreDrawObjects(e);
                return;
            }

            if (e.Viewport.DisplayMode.ShadedPipelineRequired)
                e.Display.DrawMeshShaded(DisplayMesh, MaterialPreDraw);

            if (DrawMeshWires)
                e.Display.DrawMeshWires(DisplayMesh, e.RhinoDoc.Layers.CurrentLayer.Color);

            base.PreDrawObjects(e);
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            // Post-draw is skipped only when pre-draw applies and the inputs are visible; with
            // `HideInputObjects` set, both passes draw the mesh.
            if (UsePreDrawObjects() && !HideInputObjects)
            {
                base.PostDrawObjects(e);
                return;
            }

            if (DisplayMesh == null)
            {
                base.PostDrawObjects(e);
                return;
            }

            if (e.Viewport.DisplayMode.ShadedPipelineRequired)
                e.Display.DrawMeshShaded(DisplayMesh, HideInputObjects ? Material : MaterialTransparent);

            if (DrawMeshWires)
                e.Display.DrawMeshWires(DisplayMesh, e.RhinoDoc.Layers.CurrentLayer.Color);

            base.PostDrawObjects(e);
        }
    }
}
