/*
 * Computes a new edge point from values already in storage and writes it into the slot the indexer
 * gives the current item, choosing a two-value or four-value average by the edge's topology.
 */
using Rhino.PrivateMeshCommands.MeshTypes;

namespace Rhino.PrivateMeshCommands.Operations.Tasks
{
    internal class CatmullClarkEMaker<Tc, Tp> : IPointMaker<Tc, Tp>
        where Tc : ICalculator<Tp>, new()
    {
        public override int StorageSize => 1;

        public override void ActOntoInternal()
        {
            var index = Indexer[CurrentP];
            var edgeIndex = IntoCurrent.TopologyEdge.Value;

            // For a mesh-edge-only edge the result is the midpoint of the values at index and
            // index+1; both are read before the write replaces index.
            if (DataCoupler.Forest.AccessEdge(edgeIndex).IsMeshEdgeOnly)
            {
                Storage.SetAtOffset(index, calc.Mul(calc.Add(
                    (Tp)Storage[index], (Tp)Storage[index + 1]), 0.5f));
                return;
            }

            var faceEdges = IntoCurrent.ListFaceEdges();
            // Otherwise the values at index and index+1 and the midpoint values of the first two
            // face edges are each weighted 0.25, so the face edge list needs at least two entries.
            Storage.SetAtOffset(index, calc.Mul(calc.Add(calc.Add(calc.Add(
                (Tp)Storage[index], (Tp)Storage[index + 1]),
                (Tp)Storage[faceEdges[0].VertexEdgeMidPoint.Value]),
                (Tp)Storage[faceEdges[1].VertexEdgeMidPoint.Value]),
                0.25f));
        }
    }
}
