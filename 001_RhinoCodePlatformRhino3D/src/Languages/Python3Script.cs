/*
 * Runs Python 3 source through RhinoCode behind the PythonScript interface. One RunContext is
 * reused for every run, so variables set through SetVariable reach the script as inputs, and its
 * results can be read back with GetVariable. ExecuteScript keeps the last Code and its text and
 * reruns that Code when the same text arrives again. Search paths are read from and written to the
 * latest Python 3 language's environment. The remaining members throw NotSupportedException.
 */
using Rhino.Runtime;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Languages;

public sealed class Python3Script : PythonScript
{
  readonly ILanguage _python3;
  RunContext _runContext;
  Code _code;
  string _previousScript;

  public Python3Script()
  {
    _python3 = RhinoCode.Languages.QueryLatest(LanguageSpec.Python3);
    // Each run restores packages and applies parameters, and restore progress is shown through
    // RhinoProgressBarRestoreReporter.
    _runContext = new RunContext(true, true)
    {
      RestorePackages = true,
      AutoApplyParams = true,
      ProgressReporter = new RhinoProgressBarRestoreReporter()
    };
  }

  public override PythonCompiledCode Compile(string script)
  {
    throw new NotSupportedException();
  }
  public override object EvaluateExpression(string statements, string expression)
  {
    throw new NotSupportedException();
  }
  public override bool ExecuteFile(string path)
  {
    throw new NotSupportedException();
  }
  public override bool ExecuteFileInScope(string path)
  {
    throw new NotSupportedException();
  }
  public override bool ExecuteScript(string script)
  {
    try
    {
      // New or changed text goes to RunScript, which returns the Code kept for later calls;
      // identical text skips that step and reruns the kept Code with the same context.
      if (_code is null || !script.Equals(_previousScript))
      {
        _code = RhinoCode.RunScript(new SourceCode(LanguageSpec.Python3, script), _runContext);
        _previousScript = script;
      }
      else
      {
        _code.Run(_runContext);
      }
      return true;
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error running RhinoCommon Python 3 script | {ex}");
    }
    return false;
  }
  public override string GetStackTraceFromException(Exception ex)
  {
    throw new NotSupportedException();
  }
  public override object CreateTextEditorControl(string script, Action<string> helpcallback)
  {
    throw new NotSupportedException();
  }
  public override bool ContainsVariable(string name)
  {
    if (_runContext.Inputs.TryGet(name, out var _))
    {
      return true;
    }
    if (_runContext.Outputs.TryGet(name, out var _))
    {
      return true;
    }
    return false;
  }
  public override IEnumerable<string> GetVariableNames()
  {
    throw new NotSupportedException();
  }
  public override object GetVariable(string name)
  {
    // Outputs are checked first, so after a run a value the script produced wins over an input of
    // the same name; an unknown name yields null.
    if (_runContext.Outputs.TryGet(name, out var output))
    {
      return output;
    }
    if (_runContext.Inputs.TryGet(name, out var input))
    {
      return input;
    }
    return null;
  }
  public override void SetVariable(string name, object value)
  {
    // Writing to both collections makes the value visible as an input and readable as an output
    // even before any run.
    _runContext.Inputs.Set(name, value, true, true);
    _runContext.Outputs.Set(name, value, true, true);
  }
  public override void RemoveVariable(string name)
  {
    throw new NotSupportedException();
  }
  protected override string[] GetSearchPaths()
  {
    return _python3.Environs.SearchPaths.ToArray();
  }
  protected override void SetSearchPaths(string[] paths)
  {
    _python3.Environs.SetSearchPaths(paths);
  }
}
