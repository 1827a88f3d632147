/*
 * Computes a vertex's new position from face-point and midpoint sums read out of storage, so those
 * values must be written before this runs, and puts the result at the vertex's indexer slot.
 * Nonmanifold vertices keep their control point, and crease vertices use a different weighting
 * from all other vertices.
 */
using Rhino.PrivateMeshCommands.MeshTypes;
using System;
using System.Linq;

namespace Rhino.PrivateMeshCommands.Operations.Tasks
{
    internal class CatmullClarkVMaker<Tc, Tp> : IPointMaker<Tc, Tp>
        where Tc : ICalculator<Tp>, new()
    {
        public override void ActOntoInternal()
        {
            var startIndex = Indexer[CurrentP];
            var vertex = Forest.AccessVertex(CurrentP);

            if (vertex.IsNonmanifold)
            {
                Storage.SetAtOffset(startIndex, vertex.ControlPoint);
                return;
            }

            var faceSum = vertex.CalculateFacePointSum(Indexer, Storage);
            var edgeSum = vertex.CalculateMidPointSum(Indexer, Storage);

            if (vertex.IsCrease)
            {
                // On a crease the face sum is not used, and the undivided midpoint sum is averaged
                // with the control point.
                edgeSum = calc.Mul(calc.Add(edgeSum, vertex.ControlPoint), 0.5f); // Crease Rule
            }
            else
            {
                // Both sums become averages here, before the weights below are applied; n comes
                // from the face-point count.
                faceSum = calc.Div(faceSum, vertex.FacePoints.Count);
                edgeSum = calc.Div(edgeSum, vertex.MidPoints.Count);

                float n = vertex.FacePoints.Count;

                // The midpoint sum holds the new edge points (endpoints and face points averaged),
                // so the rule is (-F + 4E + (n - 3)P) / n and the face average weighs -1/n.
                faceSum = calc.Mul(faceSum, n == 3 ? 0.5f : -1f / n);
                edgeSum = calc.Mul(edgeSum, 4f / n);

                // Worked example for n = 4: the face average weighs -0.25, the edge average 1 and
                // the control point 0.25, which sum to 1.
                edgeSum = calc.Add(edgeSum, calc.Mul(vertex.ControlPoint, n == 3 ? 4.5f : (n - 3) / n));

                edgeSum = calc.Add(edgeSum, faceSum);
            }

            Storage.SetAtOffset(startIndex, edgeSum);
        }

        public override int StorageSize => 3;
    }
}
