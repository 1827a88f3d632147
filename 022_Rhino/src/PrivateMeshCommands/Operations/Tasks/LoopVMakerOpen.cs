/*
 * Computes Loop-style vertex positions at the vertex's indexer slot. Nonmanifold vertices keep
 * their control point, crease or boundary vertices blend adjacent values with the control point,
 * and all other vertices go through ClosedRecipe.
 */
using Rhino.PrivateMeshCommands.MeshTypes;
using System.Linq;

namespace Rhino.PrivateMeshCommands.Operations.Tasks
{
    internal class LoopVMakerOpen<Tc, Tp> : IPointMaker<Tc, Tp>
        where Tc : ICalculator<Tp>, new()
    {
        public override int StorageSize => 3;

        public override void ActOntoInternal()
        {
            var index = Indexer[CurrentP];

            var vertex = Forest.AccessVertex(CurrentP);

            if (vertex.IsNonmanifold)
            {
                Storage.SetAtOffset(index, vertex.ControlPoint);
                return;
            }

            if (vertex.IsCreaseOrBoundary)
            {
                var adjacent = vertex.CollectAdjacentVerticies(Forest);
                // The collected entries are used as storage indexes, and the values stored there
                // are summed.
                var adjacentSum = adjacent.Aggregate(calc.Zero, (sum, edgeIndex) =>
                        calc.Add(sum, (Tp)Storage[edgeIndex]));
                // Each adjacent value weighs 1/8 and the control point 6/8, so with two adjacent
                // vertices the weights sum to 1.
                Storage.SetAtOffset(index, calc.Add(
                    calc.Mul(adjacentSum, 1f / 8), calc.Mul(vertex.ControlPoint, 6f / 8)));
                return;
            }

            ClosedRecipe(vertex, index);
        }

        protected void ClosedRecipe(TopologyVertex vertex, int i)
        {
            // Standard Loop Rule
            var n = vertex.VertexConnectedCount;
            // With n = 6, each adjacent value weighs 3/48 = 1/16 and the control point 15/16; the
            // weights sum to 1 whenever the adjacent list holds n entries.
            Storage.SetAtOffset(i, calc.Add(calc.Mul(vertex.CollectAdjacentEdgeVerticies(Forest)
                .Aggregate(calc.Zero, (sum, edgeIndex) =>
                        calc.Add(sum, (Tp)Storage[edgeIndex])), 3f / (8 * n)),
                        calc.Mul(vertex.ControlPoint, 1 - (3f / (8 * n)))));
        }
    }
}
