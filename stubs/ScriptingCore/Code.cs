// Stands in for the scripting runtime's code object: its text, parameters and references, and the build/run flow languages hook into.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code
{
  public interface ICode
  {
    Guid Id { get; }
    Uri Uri { get; }
    string Title { get; }
    TextContainer Text { get; }
    LanguageSpec LanguageSpec { get; }
    Guid EnvironId { get; }
    IEnumerable<Param> Inputs { get; }
    IEnumerable<Param> Outputs { get; }
  }

  /// <summary>The code as a running script sees it.</summary>
  public interface IThisCode
  {
    Guid Id { get; }
    Uri Uri { get; }
    string Title { get; }
  }

  public abstract partial class Code : ICode, IThisCode
  {
    int? m_lastExitCode;

    public Guid Id { get; internal set; } = Guid.NewGuid();
    public Uri Uri { get; set; }
    public string Title { get; set; }
    public ILanguage Language { get; }
    public LanguageSpec LanguageSpec => new LanguageSpec(Language.Id.Taxon, Language.Id.Version.ToString(2));
    public TextContainer Text { get; }
    public IEnviron Environ { get; protected set; }
    public ParamSet Inputs { get; } = new ParamSet();
    public ParamSet Outputs { get; } = new ParamSet();
    public ICollection<CompileReference> References { get; } = new List<CompileReference>();
    public CodeLibraries Libraries { get; } = new CodeLibraries();
    IDebugControls m_debugControls = new DebugControls();
    public IDebugControls DebugControls
    {
      get => m_debugControls;
      set
      {
        var previous = m_debugControls;
        m_debugControls = value;
        OnDebugControlsSet(previous);
      }
    }
    public bool HasDebugControls => DebugControls is not null;
    /// <summary>Whether the editor offers build, run, debug and profile for this code.</summary>
    public virtual bool CanCompile => true;
    public virtual bool CanRun => true;
    public virtual bool CanDebug => Language.Capabilities.CanTrace && HasDebugControls;
    public virtual bool CanProfile => Language.Capabilities.CanTrace && HasProfiler;
    protected IThisCode This => this;

    IEnumerable<Param> ICode.Inputs => Inputs;
    IEnumerable<Param> ICode.Outputs => Outputs;

    protected Code(ILanguage language)
    {
      Language = language;
      Uri = new Uri("memory:///" + Id);
      Storage = new Rhino.Runtime.Code.Storage.UnsavedStorage(Uri);
      Text = new TextContainer(string.Empty, () => GetReferencedSources()) { Owner = this };
      Text.Changed += (_, _) => OnTextChanged(new TextChange(true));
      Inputs.Owner = this;
      Outputs.Owner = this;
    }

    public PackageSpecs QueryPackageSpecs() => new PackageSpecs();

    public virtual ReadOnlyContextOptions GetContextOptionsDefaults() => new ReadOnlyContextOptions(new Dictionary<string, object>());

    public bool TryGetLastExitCode(out int exitCode)
    {
      exitCode = m_lastExitCode ?? 0;
      return m_lastExitCode.HasValue;
    }

    #region Build and run
    public void Build(BuildContext context)
    {
      // the symbols the platforms define (RHINO_8_OR_GREATER, ...)
      foreach (var guard in RhinoCode.Platforms.GetCompileGuards(context.BuildKind))
        if (!context.CompileGuards.Any(g => g.Identifier == guard.Identifier))
          context.CompileGuards.Add(guard);
      if (IsCached(context))
        return;
      // the build's diagnostics are recorded on the code, the errors of a failed one too
      try
      {
        Compile(context);
        DiagnosticsOfCode.Clear();
      }
      catch (CompileException ex)
      {
        DiagnosticsOfCode.Set(ex.Diagnosis);
        throw;
      }
    }

    public void Run(RunContext context) => RunWith(context, null);

    public Task RunAsync(RunContext context) => RunWithAsync(context, null);

    void RunWith(RunContext context, IExecTracer tracer)
    {
      BeginRun(context, tracer);
      try
      {
        // A code marked async ("#! async:true") runs to its end before Run returns.
        if (Text.GetExecSpecs().GetAsyncOrDefault(false))
          ExecuteAsync(context).GetAwaiter().GetResult();
        else
          Execute(context);
      }
      catch (Exception ex)
      {
        throw ParseException(context, ex);
      }
      finally
      {
        EndRun(context, tracer);
      }
    }

    async Task RunWithAsync(RunContext context, IExecTracer tracer)
    {
      BeginRun(context, tracer);
      try
      {
        await ExecuteAsync(context);
      }
      catch (Exception ex)
      {
        throw ParseException(context, ex);
      }
      finally
      {
        EndRun(context, tracer);
      }
    }

    void BeginRun(RunContext context, IExecTracer tracer)
    {
      m_lastExitCode = null;
      if (context.AutoApplyParams)
        ApplyParams(context);
      try
      {
        Build(context);
      }
      catch (Exception ex)
      {
        throw ParseException(context, ex);
      }
      BeginStreams(context);
      if (tracer is not null)
        BeginTrace(tracer);
      // a run that records undo is one undo record on each platform's document
      m_documentStates.Clear();
      if (context.RecordDocumentUndo)
        foreach (Platform.Platform platform in RhinoCode.Platforms)
          if (platform.ActiveDocument is { } document && document.TryBeginContext(context.Identity ?? new ContextIdentity(context.Name), out var state))
            m_documentStates.Add(state);
      OnRunBegin(context);
    }

    /// <summary>Declares each named value of the context the code has no param for as a param typed by its value, so the run sets the inputs and reads the outputs back.</summary>
    void ApplyParams(RunContext context)
    {
      var added = false;
      foreach (var (set, values) in new[] { (Inputs, context.Inputs), (Outputs, context.Outputs) })
        foreach (var name in values.Names.Where(n => !set.Any(p => p.Name == n)).ToArray())
        {
          set.Add(new Param(name, values.Get(name)?.GetType() ?? typeof(object)));
          added = true;
        }
      if (added)
        ExpireCache();
    }

    readonly List<Platform.PlatformDocumentState> m_documentStates = new List<Platform.PlatformDocumentState>();

    void EndRun(RunContext context, IExecTracer tracer)
    {
      foreach (var state in m_documentStates)
        state.Document.TryEndContext(context.Identity ?? new ContextIdentity(context.Name), state);
      m_documentStates.Clear();
      OnRunEnd(context);
      if (tracer is not null)
        EndTrace();
      EndStreams(context.ResetStreamsPolicy);
    }

    /// <summary>The code's text after the transformers of the build kind.</summary>
    protected string TransformText(BuildContext context)
    {
      Text.Transformers.Transform(context, this, Text, out var text, Text.TransformOptions);
      return text;
    }

    /// <summary>Exceptions the runtime knows: a script's exit (its exit code is kept) and execute exceptions.</summary>
    protected bool TryParseKnownException(RunContext context, Exception exception, out ExecuteException known)
    {
      while (exception is TargetInvocationException { InnerException: { } inner })
        exception = inner;
      switch (exception)
      {
        case SystemExitException exit:
          m_lastExitCode = exit.ExitCode;
          known = new ExitException(exit.ExitCode, exit);
          return true;
        case ExecuteException execute:
          known = execute;
          return true;
        default:
          known = null;
          return false;
      }
    }

    protected virtual ExecuteException ParseException(RunContext context, Exception exception)
    {
      return TryParseKnownException(context, exception, out var known) ? known : new ExecuteException(exception.Message, exception.ToString(), TextPosition.None, exception);
    }

    protected internal virtual IEnumerable<SourceCode> GetReferencedSources() => Enumerable.Empty<SourceCode>();

    public abstract bool IsCached();
    public abstract bool IsCached(BuildContext context);
    public abstract void ExpireCache();
    protected abstract void Compile(BuildContext context);
    protected abstract void Execute(RunContext context);
    protected virtual Task ExecuteAsync(RunContext context) => Task.Run(() => Execute(context));
    protected abstract void BeginStreams(RunContext context);
    protected abstract void EndStreams(ResetStreamPolicy resetPolicy);
    protected abstract void BeginTrace(IExecTracer tracer);
    protected abstract void EndTrace();
    #endregion

    public override string ToString() => Title;
  }
}
