/*
 * Passes the target platform to project-related editor commands.
 */
using Rhino.Runtime.Code.Platform;

namespace RhinoCodeEditor.Editor.Commands;

struct ProjectCommandArgs(IPlatform platform)
{
    public IPlatform Platform { get; } = platform;
}
