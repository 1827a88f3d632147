/*
 * Holds a name with a Rhino point cloud as one value.
 */
using Rhino.Geometry;

namespace Import_glTF
{
    internal struct GltfPointCloudHolder
    {
        public string Name;
        public PointCloud PointCloud;
    }
}
