/*
 * Runs script and job requests that arrive over a pipe inside Rhino. Before each script runs, it
 * starts the scripting languages. Jobs sent to the "command" endpoint run as Rhino command macros.
 * Other requests go to the `PipeServer` base. Errors are written to the Rhino command line and
 * then rethrown so the base server still sees the failure.
 */
using System;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Logging;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Remote.Requests;
using Rhino.Runtime.Code.Remote.Server;

using RhinoCodePlatform.Rhino3D.Projects;

namespace RhinoCodePlatform.Rhino3D.Server
{
  public sealed class Rhino3DServer : PipeServer
  {
    public Rhino3DServer(IPlatform platform) :
      base(platform, RhinoCode.Logger)
    {
    }

    protected override void ExecScriptRequest(ScriptExecRequest script)
    {
      // Languages are started before every script request, so a request that comes in before any
      // language has loaded can still run.
      Registrar.StartScriptingLanguages(LanguageSpec.Any, true);
      try
      {
        base.ExecScriptRequest(script);
      }
      catch (Exception e)
      {
        RhinoApp.WriteLine($"Script server execute error:\n{e}");
        throw;
      }
    }

    protected override void ExecJob(JobRequest job)
    {
      if (job.Endpoint == "command")
      {
        try
        {
          // A null payload becomes an empty macro. A payload that is not a string fails the cast,
          // and that failure is logged and rethrown like any other.
          RhinoApp.RunScript((string)job.Payload ?? "", true);
        }
        catch (Exception e)
        {
          RhinoApp.WriteLine($"Script server execute error:\n{e}");
          throw;
        }
      }
      else
      {
        base.ExecJob(job);
      }
    }

    protected override RunContext CreateContext()
    {
      // Run contexts come from the shared project server instance, so remote runs use the same
      // context setup as project runs.
      var context = Rhino3DProjectServer.Instance.CreateContext();

      return context;
    }
  }
}
