/*
 * Writes each current vertex's control point unchanged into its indexer slot, with the same result
 * for nonmanifold and manifold vertices.
 */
using Rhino.PrivateMeshCommands.MeshTypes;

namespace Rhino.PrivateMeshCommands.Operations.Tasks
{
    internal sealed class VertexCopyMaker<Tc, Tp> : IPointMaker<Tc, Tp>
        where Tc : ICalculator<Tp>, new()
    {
        /// <summary>
        /// Reports three storage slots, the same as the other vertex makers.
        /// </summary>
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
            Storage.SetAtOffset(index, vertex.ControlPoint);
        }
    }
}
