// Stands in for the host SDK's Python script engine base: the members a script engine of a plug-in fills in.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public abstract class PythonScript
  {
    public abstract PythonCompiledCode Compile(string script);
    public abstract object EvaluateExpression(string statements, string expression);
    public abstract bool ExecuteFile(string path);
    public abstract bool ExecuteFileInScope(string path);
    public abstract bool ExecuteScript(string script);
    public abstract string GetStackTraceFromException(Exception ex);
    public abstract object CreateTextEditorControl(string script, Action<string> helpcallback);
    public abstract bool ContainsVariable(string name);
    public abstract IEnumerable<string> GetVariableNames();
    public abstract object GetVariable(string name);
    public abstract void SetVariable(string name, object value);
    public abstract void RemoveVariable(string name);
    protected abstract string[] GetSearchPaths();
    protected abstract void SetSearchPaths(string[] paths);
  }

  /// <summary>A script compiled by a Python script engine.</summary>
  public abstract class PythonCompiledCode
  {
  }
}
