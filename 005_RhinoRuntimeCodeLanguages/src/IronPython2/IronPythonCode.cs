/*
 * Runs IronPython scripts through the hosting engine of the language's runtime. Compile turns the
 * transformed text into compiled code and records the text it came from, so the cache holds only
 * while the text is unchanged. Execute builds a fresh scope for each run, sets every declared
 * input as a variable, runs the compiled code between the BeginRun and EndRun hooks, and then
 * copies back the outputs the script assigned. Output and error streams go to the run context's
 * streams and back to the console afterwards. Failures become diagnostics or execute exceptions
 * that carry a script line.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// An IronPython script: compiled once per text, run in a new scope that holds its inputs, and
  /// read back for its outputs.
  /// </summary>
  public abstract class IronPythonCode : Code
  {
    CompiledCode m_compiled;
    /// <summary>
    /// Holds the untransformed Text at compile time, which IsCached compares against.
    /// </summary>
    string m_compiledText;
    /// <summary>
    /// The scope of the most recent run, kept for GetScope.
    /// </summary>
    ScriptScope m_scope;

    protected IronPythonCode(ILanguage language, string text, bool readOnly) : base(language)
    {
      Text.Set(text);
      Text.IsReadOnly = readOnly;
      Title = "Untitled.py";
    }

    public IronPythonRuntime Runtime => (IronPythonRuntime)Language.Runtime;

    /// <summary>
    /// The scope of the last run.
    /// </summary>
    public ScriptScope GetScope() => m_scope;

    /// <summary>
    /// Editing the text invalidates the cache even without a call to ExpireCache.
    /// </summary>
    public override bool IsCached() => m_compiled is not null && m_compiledText == Text;

    /// <summary>
    /// CachePolicy.Never forces a compile on every build.
    /// </summary>
    public override bool IsCached(BuildContext context) => context.CachePolicy != CachePolicy.Never && IsCached();

    public override void ExpireCache() => m_compiled = null;

    protected override void Compile(BuildContext context)
    {
      string text = TransformText(context);
      // The Uri string is used as the source's file name; ParseException finds this script's stack
      // frames by that same string.
      ScriptSource source = Runtime.ScriptEngine.CreateScriptSourceFromString(text, Uri.ToString(), SourceCodeKind.File);
      try
      {
        m_compiled = source.Compile();
        // Both fields are set only when compilation succeeds. After a syntax error they keep their
        // earlier values.
        m_compiledText = Text;
      }
      catch (SyntaxErrorException e)
      {
        // A syntax error becomes one IPYC01 error diagnostic at the error's line and column.
        var reference = new CodeReference(Uri, e.Line, e.Column);
        throw new CompileException(new[] { new Diagnostic("IPYC01", DiagnosticSeverity.Error, e.Message, reference, e.ToString()) });
      }
    }

    protected override void Execute(RunContext context)
    {
      // Because each run gets a new scope, no variable carries over from one run to the next.
      ScriptScope scope = Runtime.ScriptEngine.CreateScope();
      foreach (Param input in Inputs)
        scope.SetVariable(input.Name, context.Inputs.Get(input.Name));
      m_scope = scope;

      BeginRun(context, scope);
      try
      {
        m_compiled.Execute(scope);
      }
      finally
      {
        // EndRun runs even when the script throws; in that case the exception propagates and no
        // outputs are read.
        EndRun(context, scope);
      }

      foreach (Param output in Outputs)
      {
        // An output the script never assigned is left unset in the context.
        if (scope.TryGetVariable(output.Name, out object value))
          context.Outputs.Set(output.Name, value);
      }
    }

    protected virtual void BeginRun(RunContext context, ScriptScope scope) { }

    protected virtual void EndRun(RunContext context, ScriptScope scope) { }

    protected override void BeginStreams(RunContext context)
    {
      if (context.HasOutputStream)
        Runtime.ScriptEngine.Runtime.IO.SetOutput(context.OutputStream, new UTF8Encoding(false));
      if (context.HasErrorStream)
        Runtime.ScriptEngine.Runtime.IO.SetErrorOutput(context.ErrorStream, new UTF8Encoding(false));
    }

    protected override void EndStreams(ResetStreamPolicy resetPolicy)
    {
      // Streams are sent back to the console whatever the reset policy.
      Runtime.ScriptEngine.Runtime.IO.RedirectToConsole();
    }

    /// <summary>
    /// IronPython runs are not traced.
    /// </summary>
    protected override void BeginTrace(IExecTracer tracer) { }

    protected override void EndTrace() { }

    /// <summary>
    /// A SystemExit ends the run with its exit code; other errors carry the script line they were
    /// raised on.
    /// </summary>
    protected override ExecuteException ParseException(RunContext context, Exception exception)
    {
      if (exception is global::IronPython.Runtime.Exceptions.SystemExitException exit)
      {
        // When GetExitCode hands back another object, the run exits with code 1 instead of the
        // integer code.
        int code = exit.GetExitCode(out object other);
        exception = new SystemExitException(other is null ? code : 1);
      }
      // The SystemExitException built above goes through the known-exception parsing too.
      if (TryParseKnownException(context, exception, out ExecuteException known))
        return known;

      ExceptionOperations operations = Runtime.ScriptEngine.GetService<ExceptionOperations>();
      // Uses the last frame, in GetStackFrames order, whose file is this script. With no such
      // frame the line is 0 and the position is None.
      int line = operations.GetStackFrames(exception)
        .Where(f => f.GetFileName() == Uri.ToString())
        .Select(f => f.GetFileLineNumber())
        .LastOrDefault();
      var position = line > 0 ? new TextPosition(line) : TextPosition.None;
      return new ExecuteException(exception.Message, operations.FormatException(exception), position, exception);
    }
  }
}
