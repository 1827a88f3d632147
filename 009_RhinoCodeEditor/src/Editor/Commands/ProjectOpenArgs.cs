using Rhino.Runtime.Code.Projects;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Carries the project that ProjectOpenCommand opens when a project is given.
/// </summary>
internal readonly struct ProjectOpenArgs(IProject project)
{
    /// <summary>
    /// Returns true only when arguments are present and hold a project.
    /// </summary>
    public static bool TryGetProject(ICommandWithArgs<ProjectOpenArgs> command, out IProject? project)
    {
        project = command.Arguments?.Project;
        return project is not null;
    }

    public IProject Project { get; } = project;
}
