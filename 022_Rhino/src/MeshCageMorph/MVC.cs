using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace MeshCageMorph
{
    /// <summary>
    /// Weights are computed from the reference cage and applied to the target cage by vertex index.
    /// Both cages must therefore have the same vertex count and order after triangulation.
    /// </summary>
    public class MVC : SpaceMorph
    {
        private Mesh ReferenceMesh;
        private Mesh TargetMesh;
        private Point3d[] vertsR;
        private Point3d[] vertsT;

        public MVC(Rhino.Geometry.Mesh RefMesh, Rhino.Geometry.Mesh TargMesh) : base()
        {
            // Ensure that the mesh is triangular
            ReferenceMesh = SymmetricTriangulate(RefMesh);
            vertsR = ReferenceMesh.Vertices.ToPoint3dArray();
            TargetMesh = SymmetricTriangulate(TargMesh);
            // Face centres are appended in quad order, so both cages need the same quad layout for
            // the added vertices to match up.
            vertsT = TargetMesh.Vertices.ToPoint3dArray();
        }

        public override Point3d MorphPoint(Point3d Pt)
        {
            // Each slot belongs to one reference vertex. Slots stay zero for vertices of faces
            // that add nothing.
            double[] W = new double[vertsR.Length];
            double Sum = 0;
            bool TestV = false;

            // For each face on the mesh
            foreach (MeshFace F in ReferenceMesh.Faces)
            {
                // Return the three coordinates of the face
                Point3d[] Tri = new Point3d[] { vertsR[F.A], vertsR[F.B], vertsR[F.C] };

                // Construct a new plane from these three points
                Plane P = new Plane(Tri[0], Tri[1], Tri[2]);
                // If the distance from the point to this plane is "tiny" and the point has not yet been found on a face
                if (Math.Abs(P.DistanceTo(Pt)) < 0.0001 && !TestV)
                {
                    // Compute three vectors from one vertex to the other two
                    Vector3d E0 = Tri[1] - Tri[0];
                    Vector3d E1 = Tri[2] - Tri[0];
                    // The point is measured from the first corner, so the weights below come out
                    // in A, B, C order.
                    Vector3d E2 = Pt - Tri[0];

                    // Set dot products
                    // d00
                    double D0 = E0 * E0;
                    // d01
                    double D1 = E0 * E1;
                    // d11
                    double D2 = E1 * E1;
                    // d20
                    double D3 = E2 * E0;
                    // d21
                    double D4 = E2 * E1;
                    // denom
                    double D5 = ((D0 * D2) - (D1 * D1));

                    // v
                    double D6 = ((D2 * D3) - (D1 * D4)) / D5;
                    // w
                    double D7 = ((D0 * D4) - (D1 * D3)) / D5;
                    // u
                    double D8 = 1 - D7 - D6;

                    // If ALL of these are positive
                    if (D8 >= 0 && D6 >= 0 && D7 >= 0) 
                    {
                        // Set W to an empty list of zeros that matches the dimensions of the mesh
                        W = new double[vertsR.Length];
                        // These are barycentric weights for a point lying inside this face. They
                        // already sum to 1, so setting Sum to 1 leaves the later division with no
                        // effect.
                        W[F[0]] = D8;
                        W[F[1]] = D6;
                        W[F[2]] = D7;
                        // Set sum
                        Sum = 1;
                        // Set test
                        TestV = true;

                        // Break out of the face loop
                        break;
                    }

                }
                else
                {
                    // If TestV is NOT true
                    if (!TestV)
                    {
                        // Tangent vectors of point to mesh
                        Vector3d[] Tangents = new Vector3d[3];
                        // C[i] is the unit normal of the plane through the point and edge i. SumC
                        // gathers the half-angle-weighted normals used for the mean value weights.
                        Vector3d[] C = new Vector3d[3];
                        Vector3d SumC = new Vector3d();
                        // This is set when the point is collinear with an edge of the face. That
                        // face's weights are then skipped rather than dividing by a near-zero
                        // length.
                        bool testInf = false;

                        // For each vertex of the triangle
                        for (int i = 0; i < 3; i++) Tangents[i] = Tri[i] - Pt;
                        for (int i = 0; i < 3; i++)
                        {
                            // Compute cross product
                            C[i] = Vector3d.CrossProduct(Tangents[i], Tri[(i + 1) % 3] - Tri[i]);

                            // As long as we're not too small, we're set
                            if (C[i].IsTiny(0.0001))
                                testInf = true;

                            // Normalize
                            C[i].Unitize();
                            
                            // Product
                            SumC += 0.5 * Vector3d.VectorAngle(Tangents[i], Tangents[(i + 1) % 3]) * C[i];
                        }

                        // If testInf is not true (i.e., we're not too close)
                        if (!testInf)
                        {
                            // For each vertex of the face
                            for (int i = 0; i < 3; i++)
                            {
                                // Compute weight at this location
                                double wi = (C[i] * SumC) / (C[i] * Tangents[(i + 2) % 3]);
                                // Set weights here
                                W[F[(i + 2) % 3]] += wi;
                                // Append sum
                                Sum += wi;

                            }
                        }
                    }

                }
            } // End ReferenceMesh.Faces check

            // For each weight in the reference mesh
            for (int i = 0; i < vertsR.Length; i++)
                // Divide by sum
                W[i] /= Sum;

            // Just a shell
            Point3d PMorph = new Point3d();
            // For each reference mesh vertex
            for (int i = 0; i < vertsR.Length; i++)
                // Add to new point
                PMorph += vertsT[i] * W[i];

            // The result is the target vertices blended with the reference weights. If the two
            // cages are identical, the point maps back to itself.
            return PMorph;
        }

        private static Mesh SymmetricTriangulate(Mesh M)
        {
            // A mesh with only triangles is returned as is, not copied.
            if (M.Faces.Count == M.Faces.TriangleCount)
                return M;

            // Create a copy of the mesh
            Mesh NewM = new Mesh();
            NewM.Vertices.AddVertices(M.Vertices);
            NewM.Faces.AddFaces(M.Faces);

            List<MeshFace> FT = new List<MeshFace>();
            List<int> QuadID = new List<int>();

            for (int i = 0; i < M.Faces.Count; i++)
            {
                if (M.Faces[i].IsQuad)
                {
                    QuadID.Add(i);
                    // The centre is appended after the existing vertices, so original vertex
                    // indices keep their meaning. For example, two quads over 6 vertices give 8
                    // vertices and 8 triangles.
                    int IDx = NewM.Vertices.Add(M.Faces.GetFaceCenter(i));
                    // The four triangles fan around the centre and keep the quad's winding, so no
                    // diagonal is favoured.
                    FT.Add(new MeshFace(M.Faces[i].A, M.Faces[i].B, IDx));
                    FT.Add(new MeshFace(M.Faces[i].B, M.Faces[i].C, IDx));
                    FT.Add(new MeshFace(M.Faces[i].C, M.Faces[i].D, IDx));
                    FT.Add(new MeshFace(M.Faces[i].D, M.Faces[i].A, IDx));
                }
            }

            NewM.Faces.AddFaces(FT);
            // Deletion comes after the new faces are added, and the new faces go on the end.
            // QuadID therefore still points at the original quads.
            NewM.Faces.DeleteFaces(QuadID);

            return NewM;
        }

    }
}
