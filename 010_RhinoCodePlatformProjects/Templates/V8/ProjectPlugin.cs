using System;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  /// <summary>
  /// The plug-in of a script project: on load it hands its project data to the project server,
  /// which gives back the project its commands run from.
  /// </summary>
  public sealed class ProjectPlugin : PlugIn
  {
    const string PROJECT_DATA = "[[PROJECT-DATA]]";

    public static readonly Guid ProjectId = new Guid("[[PROJECT-UUID]]");

    public static ProjectPlugin Instance { get; private set; }

    object _project;

    public ProjectPlugin()
    {
      Instance = this;
    }

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      if (ProjectInterop.TryInvoke("plugins/v1/deserialize",
            new object[] { "projectAssembly", GetType().Assembly, "projectId", ProjectId, "projectData", PROJECT_DATA },
            out Func<string, object> outputs))
      {
        _project = outputs("project");
        return LoadReturnCode.Success;
      }

      errorMessage = "Failed loading script project " + ProjectId;
      return LoadReturnCode.ErrorShowDialog;
    }

    /// <summary>
    /// Runs the project code of a command through the project server; the command's result is the
    /// script's "[[COMMAND-RESULT-PARAM]]" output when it sets one.
    /// </summary>
    public Result RunCode(Command command, Guid codeId, RhinoDoc doc, RunMode mode)
    {
      if (_project == null)
        return Result.Failure;

      if (!ProjectInterop.TryInvoke("plugins/v1/run",
            new object[] { "command", command, "project", _project, "projectId", codeId, "doc", doc, "runMode", mode },
            out Func<string, object> outputs))
        return Result.Failure;

      return outputs("[[COMMAND-RESULT-PARAM]]") is Result result ? result : Result.Success;
    }
  }
}
