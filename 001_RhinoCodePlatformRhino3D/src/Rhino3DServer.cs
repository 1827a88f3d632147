using System;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Remote.Api.Requests;
using Rhino.Runtime.Code.Remote.Server;

namespace RhinoCodePlatform.Rhino3D
{
  /// <summary>
  /// Pipe server for remote script requests; starts every language before each run and builds run
  /// contexts that restore packages.
  /// </summary>
  internal sealed class Rhino3DServer : RCRPipeServer
  {
    public Rhino3DServer(IPlatform platform)
      : base(platform, RhinoCode.Logger) { }

    protected override void ExecScriptRequest(ScriptExecRequest script)
    {
      const LanguageSpec languageSpec = LanguageSpec.Any;

      // Load all scripting languages. We need python because it's common for
      // a project to share the Script commands, which are python or csharp.
      Registrar.StartScriptingLanguages(languageSpec, suppressDefault:true);

      try
      {
        // call base which will handle actual script execution
        base.ExecScriptRequest(script);
      }
      catch(Exception e)
      {
        // The error is echoed to the command line and then rethrown, so the base server still sees
        // the failure.
        RhinoApp.WriteLine($"Script server execute error:\n{e}");
        throw;
      }
    }

    protected override RunContext CreateContext()
    {
      // important for runners to install needed packages found in the script
      RunContext context = new RunContext(null, true, true);

      context.RestorePackages = true;
      context.ProgressReporter = new Rhino3DRestoreProgressReporter();

      // Additional options
      context.Options["grasshopper.runner.asCommand"] = true;

      return context;
    }
  }
}
