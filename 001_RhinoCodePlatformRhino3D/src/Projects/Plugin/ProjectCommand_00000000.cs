/*
 * Defines a script-runner command whose run does nothing and always reports success. Each
 * construction stores the new object in the static Instance, so Instance holds the most recently
 * constructed command.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin;

[CommandStyle(Style.ScriptRunner)]
public sealed class ProjectCommand_00000000 : Command
{
    protected override string CommandContextHelpUrl => "https://developer.example/guides/scripting/projects-create/#special-variables";

    public ProjectCommand_00000000()
    {
        Instance = this;
    }

    public override string EnglishName => "MockCommand";

    public Guid CommandId { get; } = Guid.Empty;

    public static ProjectCommand_00000000 Instance { get; private set; } = null!;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        return Result.Success;
    }
}
