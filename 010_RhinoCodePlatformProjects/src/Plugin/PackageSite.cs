/*
 * Staging locations for build files; every member other than root becomes a subfolder name under
 * the build path.
 */
namespace RhinoCodePlatform.Projects.Plugin
{
    internal enum PackageSite
    {
        root = 0,
        libs = 1,
        shared = 2,
    }
}
