/*
 * Wraps a native float mesh held through an IntPtr handle. The handle is filled in one of four
 * ways: by copying another FloatMesh, by pushing a Rhino mesh's vertices and faces into a new
 * native mesh, or by extracting a uniform or adaptive isosurface from a Volume. ToMesh reads the
 * native vertex and face buffers back into a Rhino Mesh and repairs and orients it. The native
 * memory is freed once, by Dispose or by the finalizer, after which the handle is zero.
 */
using System;
using Rhino.Geometry;

namespace ShrinkWrap {
    /// <summary>
    /// Representation of a float mesh.
    /// </summary>
    internal class FloatMesh : IDisposable
    {
        #region members

        /// <summary>
        /// Native mesh handle; it stays zero if native creation returned nothing, if the adaptive
        /// constructor got a null volume, or after disposal.
        /// </summary>
        private IntPtr m_ptr = IntPtr.Zero;
        /// <summary>
        /// Holds -2147483647 until InvalidIndex first asks the native side for its marker value,
        /// then caches the answer.
        /// </summary>
        private static int g_invalid_index = -2147483647;

        /// <summary>
        /// The first read calls into native code and stores the result, so later reads skip the
        /// call unless the native value equals the initial marker.
        /// </summary>
        static int InvalidIndex
        {
            get
            {
                if (-2147483647 == g_invalid_index)
                {
                    g_invalid_index = UnsafeNativeMethods.VDB_FloatMesh_InvalidIndex();
                }
                return g_invalid_index;
            }
        }
        
        /// <summary>
        /// ToMesh reads three floats (x, y, z) per vertex and four ints per face.
        /// </summary>
        static int VERTEX_STRIDE = 3;
        static int FACE_STRIDE = 4;

        #endregion

        #region constructors

        public FloatMesh(FloatMesh mesh)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            IntPtr const_ptr = mesh.ConstPointer();
            // Passes the source handle so the native side makes its own copy of that mesh.
            m_ptr = UnsafeNativeMethods.VDB_FloatMesh_New(const_ptr);
            // Keeps the source alive until the native copy has read it.
            GC.KeepAlive(mesh);
        }

        public FloatMesh(Mesh mesh, double voxelSize)
        {
            if (mesh == null)
            {
                throw new ArgumentNullException("mesh");
            }
            GC.KeepAlive(mesh);
            // A zero argument asks for a new native mesh, which is then filled from the Rhino
            // mesh; if creation fails, m_ptr stays zero and nothing is added.
            m_ptr = UnsafeNativeMethods.VDB_FloatMesh_New(IntPtr.Zero);
            if (IntPtr.Zero != m_ptr)
            {
                UnsafeNativeMethods.VDB_FloatMesh_SetClosed(m_ptr, true);
                float[] vertices = mesh.Vertices.ToFloatArray();
                // Vertices go across as a flat float array, together with voxelSize.
                UnsafeNativeMethods.VDB_FloatMesh_AddVertices(m_ptr, vertices.Length, vertices, voxelSize);
                // The false argument asks for the face indices without splitting quads into
                // triangles.
                int[] faces = mesh.Faces.ToIntArray(false);
                UnsafeNativeMethods.VDB_FloatMesh_AddFaces(m_ptr, faces.Length, faces);
            }
        }

        /// <summary>
        /// Constructs a FloatMesh from a Volume. The mesh is generated from the isosurface at 'isovalue'.
        /// </summary>
        /// <param name="volume">The Volume to partially or wholly encompass this mesh. Surface values on the mesh dictate the iso-surface for each volume element at which a vertex is to be placed.</param>
        /// <param name="isovalue">Surface value to generate an isosurface from.</param>
        public FloatMesh(Volume volume, double isovalue)
        {
            if (volume == null)
            {
                throw new ArgumentNullException("volume");
            }

            IntPtr const_ptr = volume.ConstPointer();
            // Extracts the uniform-resolution isosurface of the volume at isovalue.
            m_ptr = UnsafeNativeMethods.VDB_FloatGrid_GetUniformFloatMesh(const_ptr, isovalue);
            GC.KeepAlive(volume);
        }

        public FloatMesh(Volume volume, double isovalue, double adaptivity, bool relaxDisorientedTriangles)
        {
            if (volume == null)
            {
                // Unlike the other constructors, a null volume returns without throwing and leaves
                // the handle zero.
                return;
            }

            IntPtr const_ptr = volume.ConstPointer();
            // adaptivity and relaxDisorientedTriangles are handed to the adaptive extraction as
            // given.
            m_ptr = UnsafeNativeMethods.VDB_FloatGrid_GetAdaptiveFloatMesh(const_ptr, isovalue, adaptivity, relaxDisorientedTriangles);
            GC.KeepAlive(volume);
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns true if the mesh is valid, false if not.
        /// </summary>
        public bool IsValid
        {
            get {
                // A zero log pointer asks only for the yes/no answer, with no message text.
                return UnsafeNativeMethods.VDB_FloatMesh_IsValid(m_ptr, IntPtr.Zero);
            }
        }

        /// <summary>
        /// log stays null when the mesh is valid; it is filled from the native string only when the
        /// check fails.
        /// </summary>
        public bool IsValidWithLog(out string log)
        {
            log = null;
            using (var sh = new StringHelper())
            {
                IntPtr str_ptr = sh.NonConstPointer();
                bool rc = UnsafeNativeMethods.VDB_FloatMesh_IsValid(m_ptr, str_ptr);
                if (!rc)
                {
                    // The text is copied out here, before the using block frees the native string.
                    log = sh.ToString();
                }
                return rc;
            }
        }

        /// <summary>
        /// Gets the vertex count (zero based).
        /// </summary>
        public int VertexCount
        {
            get { return UnsafeNativeMethods.VDB_FloatMesh_VertexCount(m_ptr); }
        }

        /// <summary>
        /// Gets the face count (zero based).
        /// </summary>
        public int FaceCount
        {
            get { return UnsafeNativeMethods.VDB_FloatMesh_FaceCount(m_ptr); }
        }
        
        /// <summary>
        /// Gets the vertex color count (zero based).
        /// </summary>
        public int VertexColorCount
        {
            get { return UnsafeNativeMethods.VDB_FloatMesh_VertexColorCount(m_ptr); }
        }

        #endregion

        #region functions

        public void ScaleVertices(double scale)
        {
            UnsafeNativeMethods.VDB_FloatMesh_ScaleVertices(m_ptr, scale);
        }

        /// <summary>
        /// Converts this float mesh into a standard mesh.
        /// Returns null is this function fails.
        /// </summary>
        public Mesh ToMesh()
        {
            int vertex_count = VertexCount;
            int face_count = FaceCount;
            // An empty native mesh gives null rather than an empty Rhino mesh.
            if (vertex_count == 0 || face_count == 0)
            {
                return null;
            }

            // Buffers are sized by stride: for example 10 vertices and 5 faces need 30 floats and
            // 20 ints.
            float[] vertices = new float[vertex_count * VERTEX_STRIDE];
            if (!UnsafeNativeMethods.VDB_FloatMesh_GetVertices(m_ptr, vertices.Length, vertices))
            {
                return null;
            }

            int[] faces = new int[face_count * FACE_STRIDE];
            if (!UnsafeNativeMethods.VDB_FloatMesh_GetFaces(m_ptr, faces.Length, faces))
            {
                return null;
            }

            Mesh outmesh = new Mesh();
            for (var i = 0; i < vertices.Length; i += VERTEX_STRIDE)
            {
                float x = vertices[i];
                float y = vertices[i + 1];
                float z = vertices[i + 2];
                outmesh.Vertices.Add(x, y, z);
            }
            for (var i = 0; i < faces.Length; i += FACE_STRIDE)
            {
                int a = faces[i];
                int b = faces[i + 1];
                int c = faces[i + 2];
                int d = faces[i + 3];
                // A fourth index equal to InvalidIndex marks a triangle, which is stored with the
                // third index repeated, as Rhino triangles have C equal to D.
                outmesh.Faces.AddFace(a, b, c, (d != InvalidIndex) ? d : c);
            }

            if (!outmesh.IsValid)
            {
                // Repair runs only when the raw mesh is invalid: it merges coincident vertices,
                // drops collapsed faces and orphaned vertices, and rebuilds normals. If the mesh
                // is still invalid, the log is printed and null is returned.
                outmesh.Vertices.CombineIdentical(true, true);
                outmesh.Faces.CullDegenerateFaces();
                outmesh.Vertices.CullUnused();
                outmesh.RebuildNormals();
                string log;
                if (!outmesh.IsValidWithLog(out log))
                {
                    Rhino.RhinoApp.WriteLine(log);
                    return null;
                }
            }
            outmesh.Normals.ComputeNormals();
            // SolidOrientation returns -1 for a closed mesh whose normals point inward, so the
            // mesh is flipped to face outward.
            if(-1 == outmesh.SolidOrientation())
            {
                outmesh.Flip(true, true, true);
            }
            return outmesh;
        }

        #endregion

        #region pointer usage

        /// <summary>
        /// Both pointer accessors return the same handle; the caller must not free it or use it
        /// after Dispose.
        /// </summary>
        public IntPtr ConstPointer()
        {
            return m_ptr;
        }

        public IntPtr NonConstPointer()
        {
            return m_ptr;
        }

        #endregion

        #region IDisposable & Finalizer

        public void Dispose()
        {
            InternalDispose();
            GC.SuppressFinalize(this);
        }

        ~FloatMesh()
        {
            InternalDispose();
        }

        private void InternalDispose()
        {
            // Zeroing the handle after deleting it makes a second Dispose, or the finalizer after
            // Dispose, do nothing.
            if (IntPtr.Zero != m_ptr)
            {
                UnsafeNativeMethods.VDB_FloatMesh_Delete(m_ptr);
                m_ptr = IntPtr.Zero;
            }
        }

        #endregion
    }
}
