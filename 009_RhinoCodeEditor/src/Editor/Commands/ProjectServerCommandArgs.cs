/*
 * Carries a project server into a command, so that command can open a project for that server
 * without asking the user to pick one.
 */
using Rhino.Runtime.Code.Projects;

namespace RhinoCodeEditor.Editor.Commands;

internal readonly struct ProjectServerCommandArgs
{
    public static bool TryGetPlatform(ICommandWithArgs<ProjectServerCommandArgs> command, out IProjectServer? server)
    {
        server = null;
        if (command.Arguments is { } args)
        {
            server = args.Server;
            return true;
        }
        return false;
    }

    public IProjectServer Server { get; }

    public ProjectServerCommandArgs(IProjectServer server) => Server = server;
}
