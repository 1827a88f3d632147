/*
 * Build error signalling that a project produced nothing to package, such as a project with no
 * Grasshopper components.
 */
using Rhino.Runtime.Code.Projects;

namespace RhinoCodePlatform.Projects.Exceptions
{
    public sealed class NoPluginContentException : ProjectBuildException
    {
        public NoPluginContentException(string message) : base(message)
        {
        }
    }
}
