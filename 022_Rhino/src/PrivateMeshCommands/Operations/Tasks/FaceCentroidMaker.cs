/*
 * Writes into the current item's indexer slot a weighted blend of storage values around one face.
 * When the starting edge is mesh-edge-only, the result is the midpoint of the first two face
 * vertices' start values. Otherwise face points, edge start and midpoint values, and vertex start
 * values are summed and scaled by the square of the face's edge count.
 */
using Rhino.PrivateMeshCommands.MeshTypes;
using System.Linq;

namespace Rhino.PrivateMeshCommands.Operations.Tasks
{
    internal class FaceCentroidMaker<Tc, Tp> : IPointMaker<Tc, Tp> 
        where Tc : ICalculator<Tp>, new()
    {
        public override int StorageSize => 1;

        public override void ActOntoInternal()
        {
            var index = Indexer[CurrentP];
            var startingIterator = IntoCurrent;

            if (Forest.AccessEdge(startingIterator.TopologyEdge.Value).IsMeshEdgeOnly)
            {
                var faceVertices = startingIterator.ListFaceVertices(Forest);
                Storage.SetAtOffset(index, calc.Mul(calc.Add(
                    (Tp)Storage[faceVertices.ElementAt(0).VertexStart.Value],
                    (Tp)Storage[faceVertices.ElementAt(1).VertexStart.Value]), 0.5f));
                return;
            }

            var vertices = IntoCurrent.ListFaceVertices(Forest);
            var edges = IntoCurrent.ListFaceEdges();

            // Standard Catmull-Clark Rule
            var n = edges.Count;
            var faceSum = vertices.Aggregate(calc.Zero, (sum, vertex) => calc.Add(sum, (Tp)Storage[vertex.VertexFacePoint.Value]));
            // Dividing by n twice gives each face point a weight of 1/n²; for a quad that is 1/16
            // apiece.
            faceSum = calc.Div(calc.Div(faceSum, n), n);

            var edgeSum = edges.Aggregate(calc.Zero, (sum, edge) => calc.Add(sum,
                calc.Add((Tp)Storage[edge.VertexEdgeStart.Value], (Tp)Storage[edge.VertexEdgeMidPoint.Value])));
            // Each edge adds its start and midpoint values, weighted 1/(2n²) each, which is 1/32
            // for a quad.
            edgeSum = calc.Div(edgeSum, 2 * n * n);

            faceSum = calc.Add(faceSum, edgeSum);

            var vertexSum = vertices.Aggregate(calc.Zero, (sum, vertex) =>
                calc.Add((Tp)Storage[vertex.VertexStart.Value], sum));
            // Vertex start values get the same 1/n² weight as face points.
            vertexSum = calc.Div(calc.Div(vertexSum, n), n);

            Storage.SetAtOffset(index, calc.Add(faceSum, vertexSum));
        }
    }
}
