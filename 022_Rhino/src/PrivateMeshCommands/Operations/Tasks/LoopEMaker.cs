/*
 * Computes Loop-style edge points into the current item's indexer slot. The closed variant takes
 * the endpoint average for mesh-edge-only or crease edges, and otherwise blends the endpoints with
 * the start vertices of neighbouring counterpart edges. The open variant also routes naked edges
 * to the endpoint average. Both share LoopRecipe, which reads endpoint values already in storage.
 */
using Rhino.PrivateMeshCommands.MeshTypes;
using System;

namespace Rhino.PrivateMeshCommands.Operations.Tasks
{
    internal class LoopEMakerClosed<Tc, Tp> : IPointMaker<Tc, Tp>
        where Tc : ICalculator<Tp>, new()
    {
        public override int StorageSize => 1;

        public override void ActOntoInternal()
        {
            var edgeIndex = IntoCurrent.TopologyEdge.Value;

            var edge = Forest.AccessEdge(edgeIndex);

            // Crease and mesh-edge-only edges take the plain midpoint of their two endpoint
            // values.
            if (edge.IsMeshEdgeOnly || edge.Type == EdgeType.Crease)
            {
                Storage.SetAtOffset(Indexer[CurrentP], calc.Mul(calc.Add(
                    (Tp)Storage[edge.VertexEdgeStart.Value],
                    (Tp)Storage[edge.VertexEdgeEnd.Value]), 0.5f));
                return;
            }

            LoopRecipe(edgeIndex);
        }

        /// <summary>
        /// Finds the opposite edge and the counterparts of both the starting and opposite edges,
        /// then weights each of the starting endpoints 3/8 and each counterpart start vertex 1/8,
        /// so the weights sum to 1.
        /// </summary>
        protected void LoopRecipe(int edgeIndex)
        {
            var starting = Forest.AccessEdge(edgeIndex);
            var opposite = starting.SelectLoopOpposite(Forest, edgeIndex);
            var pair = starting.SelectCounterpart(Forest, edgeIndex);
            var oppositePair = Forest.AccessEdge(opposite).SelectCounterpart(Forest, opposite);

            // Standard Loop Rule
            Storage.SetAtOffset(Indexer[CurrentP], calc.Add(calc.Mul(calc.Add(
                (Tp)Storage[starting.VertexEdgeStart.Value],
                (Tp)Storage[starting.VertexEdgeEnd.Value]), 3f / 8), calc.Mul(calc.Add(
                (Tp)Storage[oppositePair.VertexEdgeStart.Value],
                (Tp)Storage[pair.VertexEdgeStart.Value]), 1f / 8)));
        }
    }

    /// <summary>
    /// Same as the closed variant, except that naked edges also take the endpoint midpoint instead
    /// of going through LoopRecipe.
    /// </summary>
    internal class LoopEMakerOpen<Tc, Tp> : LoopEMakerClosed<Tc, Tp>
        where Tc : ICalculator<Tp>, new()
    {
        public override void ActOntoInternal()
        {
            var edgeIndex = IntoCurrent.TopologyEdge.Value;

            var edge = Forest.AccessEdge(edgeIndex);

            if (edge.IsMeshEdgeOnly || edge.Type == EdgeType.Crease || edge.Type == EdgeType.Naked)
            {
                Storage.SetAtOffset(Indexer[CurrentP], calc.Mul(calc.Add(
                    (Tp)Storage[edge.VertexEdgeStart.Value],
                    (Tp)Storage[edge.VertexEdgeEnd.Value]), 0.5f));
                return;
            }

            LoopRecipe(edgeIndex);
        }
    }
}
