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
    public override IEnumerable<ILanguageSpecifier> Specifiers => StorageExtensionLanguageSpecifier.Python3Specifiers;

    protected CPython(string name, string taxonomy)
    {
      try
      {
        Status.BeginStep("Starting Python", 0.1f);
        m_runtime.Start();
        Id = new LanguageIdentity(name, taxonomy, m_runtime.Version);
        InitRuntimeAsync().GetAwaiter().GetResult();
        Status.EndInit();
      }
      catch (Exception e)
      {
        Id ??= new LanguageIdentity(name, taxonomy, new Version(3, 0));
        Status.EndInit("Error Initializing Python", new RuntimeInitError("PY3001", Id, e));
      }
    }

    protected virtual Task InitRuntimeAsync() => Task.CompletedTask;

    public void Shutdown() => m_runtime.Shutdown();
  }

  /// <summary>The machine's CPython in this process (one per process), with the runtime packages on its path.</summary>
  public sealed class CPythonRuntime : Runtime
  {
    public Version Version { get; private set; }

    /// <summary>Where runtime packages are unpacked.</summary>
    public string Directory => Path.Combine(RhinoCode.Directory, $"py{Version.Major}{Version.Minor}");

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
      var target = Path.Combine(Directory, package.Id);
      if (System.IO.Directory.Exists(target))
        System.IO.Directory.Delete(target, true);
      ZipFile.ExtractToDirectory(extract.Value.Path, target);
      using (Py.GIL())
        Py.Import("sys").GetAttr("path").InvokeMethod("insert", new PyInt(0), new PyString(target));
    }

    /// <summary>The process keeps its one CPython; nothing else is held.</summary>
    public override void Reset() { }
  }

  /// <summary>A Python 3 script run in a new scope: its inputs set, the subclass's text before and after it, its outputs read back.</summary>
  public abstract class CPythonCode : Code
  {
    readonly HashSet<string> m_references = new HashSet<string>();
    PyObject m_compiled;
    string m_compiledText;
    StreamWriter m_output;
    StreamWriter m_error;

    protected CPythonCode(ILanguage language, string text, bool readOnly) : base(language)
    {
      Text.Set(text);
      Text.IsReadOnly = readOnly;
      Title = "Untitled.py";
    }

    protected virtual void InsertScriptBefore(StringBuilder builder, bool debug) { }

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
      using (var scope = Py.CreateScope())
      {
        var sys = Py.Import("sys");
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
          try
          {
            scope.Execute(m_compiled);
          }
          finally
          {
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
