// Stands in for the scripting runtime's CPython language: the machine's CPython 3 (its shared library found through python3's sysconfig) run through pythonnet.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Python.Runtime;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.PythonNet
{
  /// <summary>A Python 3 language; its runtime starts when it is made, then the subclass adds its packages and references.</summary>
  public abstract class CPython<TCode> : Language<TCode> where TCode : CPythonCode
  {
    readonly CPythonRuntime m_runtime = new CPythonRuntime();

    public override LanguageIdentity Id { get; }
    public override IRuntime Runtime => m_runtime;
    public override IEnvirons Environs { get; }
    public override IEnumerable<ILanguageSpecifier> Specifiers => StorageExtensionLanguageSpecifier.Python3Specifiers;

    protected CPython(string name, string taxonomy)
    {
      Environs = new CPythonEnvirons(m_runtime);
      try
      {
        Status.BeginStep("Starting Python", 0.1f);
        m_runtime.Start();
        Id = new LanguageIdentity(name, taxonomy, m_runtime.Version);
        m_runtime.Id = CreateRuntimeId(m_runtime.Version.Major, m_runtime.Version.Minor, m_runtime.Version.Build);
        InitRuntime(new PythonLanuageConfigs());
        InitRuntimeAsync().GetAwaiter().GetResult();
        Status.EndInit();
      }
      catch (Exception e)
      {
        Id ??= new LanguageIdentity(name, taxonomy, new Version(3, 0));
        Status.EndInit("Error Initializing Python", new RuntimeInitError("PY3001", Id, e));
        return;
      }

      // a failing hook is only logged: the runtime has started
      try
      {
        OnRuntimeReady();
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error calling OnRuntimeReady | {e}");
      }
    }

    /// <summary>The name of the runtime's folder (py311 for Python 3.11).</summary>
    protected virtual string CreateRuntimeId(int major, int minor, int patch) => $"py{major}{minor}";

    /// <summary>Adds the language's packages and completion settings once the runtime has started.</summary>
    protected virtual void InitRuntime(PythonLanuageConfigs configs) { }

    protected virtual Task InitRuntimeAsync() => Task.CompletedTask;

    /// <summary>Called once the language is ready.</summary>
    protected virtual void OnRuntimeReady() { }

    public void Shutdown() => m_runtime.Shutdown();
  }

  /// <summary>The machine's CPython in this process (one per process), with the runtime packages on its path.</summary>
  public sealed class CPythonRuntime : Runtime
  {
    public Version Version { get; private set; }

    /// <summary>The name of the runtime's folder.</summary>
    public string Id { get; set; }

    /// <summary>Where runtime packages are unpacked.</summary>
    public string Directory => Path.Combine(RhinoCode.Directory, Id ?? $"py{Version.Major}{Version.Minor}");

    /// <summary>Asks python3 for its version and shared library (LIBDIR with LDLIBRARY, else INSTSONAME) and starts it.</summary>
    public void Start()
    {
      var info = Query("import sys, os, sysconfig as s; d = s.get_config_var('LIBDIR'); "
        + "libs = [os.path.join(d, s.get_config_var(n) or '') for n in ('LDLIBRARY', 'INSTSONAME')]; "
        + "print('%d.%d.%d' % sys.version_info[:3]); print(next((l for l in libs if os.path.isfile(l)), libs[0]))");
      Version = Version.Parse(info[0]);
      if (PythonEngine.IsInitialized)
        return;
      Python.Runtime.Runtime.PythonDLL = info[1];
      PythonEngine.Initialize();
      PythonEngine.BeginAllowThreads();
    }

    static string[] Query(string script)
    {
      var start = new ProcessStartInfo("python3", $"-c \"{script}\"") { RedirectStandardOutput = true, UseShellExecute = false };
      using (var process = Process.Start(start))
      {
        var lines = process.StandardOutput.ReadToEnd().ToLines();
        process.WaitForExit();
        if (process.ExitCode != 0 || lines.Length < 2)
          throw new EnvironException("python3 did not tell its version and library");
        return lines;
      }
    }

    public void Shutdown()
    {
      if (PythonEngine.IsInitialized)
        PythonEngine.Shutdown();
    }

    /// <summary>No package index can be reached here: only installed packages are found.</summary>
    public override void AddPackage(PackageSpec pkgSpec)
    {
      throw new EnvironException($"Package {pkgSpec} can not be installed: no package index can be reached");
    }

    /// <summary>Unpacks the package into its folder of the runtime directory and puts the folder first on sys.path.</summary>
    public override void AddPackage(RuntimePackage package)
    {
      var extract = package.Extract();
      if (extract.Failure)
        throw new EnvironException($"Runtime package {package.Id} can not be extracted");
      var target = GetPackagePath(package);
      if (System.IO.Directory.Exists(target))
        System.IO.Directory.Delete(target, true);
      ZipFile.ExtractToDirectory(extract.Value.Path, target);
      using (Py.GIL())
        Py.Import("sys").GetAttr("path").InvokeMethod("insert", new PyInt(0), new PyString(target));
    }

    protected override string GetPackagePath(RuntimePackage package) => Path.Combine(Directory, package.Id);

    /// <summary>The process keeps its one CPython; nothing else is held.</summary>
    public override void Reset() { }
  }

  /// <summary>A Python 3 script run in a new scope: its inputs set, the subclass's text before and after it, its outputs read back.</summary>
  public abstract class CPythonCode : Code
  {
    readonly HashSet<string> m_references = new HashSet<string>();
    PyObject m_compiled;
    string m_compiledText;
    PyModule m_scope;
    StreamWriter m_output;
    StreamWriter m_error;

    protected CPythonCode(ILanguage language, string text, bool readOnly) : base(language)
    {
      Text.Set(text);
      Text.IsReadOnly = readOnly;
      Title = "Untitled.py";
    }

    protected virtual void InsertScriptBefore(StringBuilder builder, bool debug) { }

    /// <summary>The scope of the run group, else of the last run.</summary>
    public object GetScope() => m_scope;

    /// <summary>Holds the interpreter lock until disposed.</summary>
    protected IDisposable GIL() => Py.GIL();

    /// <summary>Runs the script in the scope (the lock held).</summary>
    protected void RunInScope(object scope, string script)
    {
      using (Py.GIL())
        ((PyModule)scope).Exec(script);
    }

    /// <summary>The runs of a group share one scope (a module named __main__, as a script runs), made when the group begins.</summary>
    protected override void BeginRunGroup(RunGroup runGroup)
    {
      using (Py.GIL())
        m_scope = Py.CreateScope("__main__");
    }

    protected override void EndRunGroup(RunGroup runGroup)
    {
      using (Py.GIL())
        m_scope?.Dispose();
      m_scope = null;
    }

    /// <summary>Called in the run's scope before the script runs and after it (the lock held).</summary>
    protected virtual void BeginRun(RunContext context, object scope) { }

    protected virtual void EndRun(RunContext context, object scope) { }

    protected virtual void InsertScriptAfter(StringBuilder builder, bool debug) { }

    public override bool IsCached() => m_compiled is not null && m_compiledText == Text;

    public override bool IsCached(BuildContext context) => context.CachePolicy != CachePolicy.Never && IsCached();

    public override void ExpireCache() => m_compiled = null;

    protected override void Compile(BuildContext context)
    {
      var text = TransformText(context);
      using (Py.GIL())
      {
        try
        {
          m_compiled = PythonEngine.Compile(text, Uri.ToString(), RunFlagType.File);
          m_compiledText = Text;
        }
        catch (PythonException e)
        {
          var reference = new CodeReference(Uri, e.Value.GetAttr("lineno").As<int>(), Math.Max(1, e.Value.GetAttr("offset").As<int>()));
          throw new CompileException(new[] { new Diagnostic("PY3C01", DiagnosticSeverity.Error, e.Message, reference, e.Format()) });
        }
      }
    }

    protected override void Execute(RunContext context)
    {
      var debug = context.BuildKind == BuildKind.Debug;
      var before = new StringBuilder();
      var after = new StringBuilder();
      InsertScriptBefore(before, debug);
      InsertScriptAfter(after, debug);

      using (Py.GIL())
      {
        // a run outside a group has a scope of its own, kept until the next run
        if (!m_inRunGroup)
        {
          m_scope?.Dispose();
          m_scope = Py.CreateScope("__main__");
        }
        var scope = m_scope;
        var sys = Py.Import("sys");
        // the language's module search paths, after the runtime's packages
        foreach (var path in Language.Environs.SearchPaths)
          if (!sys.GetAttr("path").InvokeMethod("__contains__", new PyString(path)).IsTrue())
            sys.GetAttr("path").InvokeMethod("append", new PyString(path));
        foreach (var reference in Language.Runtime.References)
        {
          if (m_references.Add(reference.Path))
            Py.Import("clr").InvokeMethod("AddReference", new PyString(reference.Path));
        }
        foreach (var input in Inputs)
          scope.Set(input.Name, context.Inputs.Get(input.Name));
        if (m_output is not null)
          sys.SetAttr("stdout", PyObject.FromManagedObject(new PythonWriter(m_output)));
        if (m_error is not null)
          sys.SetAttr("stderr", PyObject.FromManagedObject(new PythonWriter(m_error)));
        try
        {
          scope.Exec(before.ToString());
          BeginRun(context, scope);
          try
          {
            scope.Execute(m_compiled);
          }
          finally
          {
            EndRun(context, scope);
            scope.Exec(after.ToString());
          }
          foreach (var output in Outputs)
          {
            if (scope.TryGet(output.Name, out PyObject value))
              context.Outputs.Set(output.Name, value.AsManagedObject(output.ValueType.Type));
          }
        }
        finally
        {
          sys.SetAttr("stdout", sys.GetAttr("__stdout__"));
          sys.SetAttr("stderr", sys.GetAttr("__stderr__"));
        }
      }
    }

    /// <summary>Python's print writes through this to a run's stream.</summary>
    public sealed class PythonWriter
    {
      readonly TextWriter m_writer;

      public PythonWriter(TextWriter writer) { m_writer = writer; }

      public void write(string text) => m_writer.Write(text);

      public void flush() => m_writer.Flush();
    }

    protected override void BeginStreams(RunContext context)
    {
      m_output = context.HasOutputStream ? new StreamWriter(context.OutputStream, new UTF8Encoding(false)) { AutoFlush = true } : null;
      m_error = context.HasErrorStream ? new StreamWriter(context.ErrorStream, new UTF8Encoding(false)) { AutoFlush = true } : null;
    }

    /// <summary>The run's streams stay open: they are the caller's.</summary>
    protected override void EndStreams(ResetStreamPolicy resetPolicy)
    {
      m_output?.Flush();
      m_error?.Flush();
      m_output = m_error = null;
    }

    /// <summary>Python runs are not traced.</summary>
    protected override void BeginTrace(IExecTracer tracer) { }

    protected override void EndTrace() { }

    /// <summary>SystemExit ends the run with its code; other errors carry the script line they were raised on.</summary>
    protected override ExecuteException ParseException(RunContext context, Exception exception)
    {
      if (exception is PythonException python)
      {
        using (Py.GIL())
        {
          if (python.Type.Name == "SystemExit")
          {
            var code = python.Value.GetAttr("code");
            exception = new SystemExitException(code.IsNone() ? 0 : PyInt.IsIntType(code) ? code.As<int>() : 1);
          }
          else
          {
            var line = 0;
            for (var tb = python.Traceback; tb is not null && !tb.IsNone(); tb = tb.GetAttr("tb_next"))
            {
              if (tb.GetAttr("tb_frame").GetAttr("f_code").GetAttr("co_filename").As<string>() == Uri.ToString())
                line = tb.GetAttr("tb_lineno").As<int>();
            }
            return new ExecuteException(python.Message, python.Format(), line > 0 ? new TextPosition(line) : TextPosition.None, python);
          }
        }
      }
      return base.ParseException(context, exception);
    }
  }
}
