/*
 * A host command that does no work of its own: RunCommand hands this command, its CommandId, the
 * document and the run mode to ProjectPlugin.RunCode, whose result it returns.
 */
using System;
using Rhino;
using Rhino.Commands;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  [CommandStyle(/*[[COMMAND-STYLE]]*/)]
  public sealed class ProjectCommand_/*[[COMMAND-CLASS]]*/ : Command
  {
    protected override string CommandContextHelpUrl => "[[COMMAND-HELPURL]]";

    public ProjectCommand_/*[[COMMAND-CLASS]]*/()
    {
      // Each construction overwrites Instance, so it holds the last object of this class the host
      // created.
      Instance = this;
    }

    public override string EnglishName => "[[COMMAND-NAME]]";

    public Guid CommandId { get; } = new Guid("[[COMMAND-ID]]");

    public static ProjectCommand_/*[[COMMAND-CLASS]]*/ Instance { get; private set; }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return ProjectPlugin.Instance.RunCode(this, CommandId, doc, mode);
    }
  }
}
