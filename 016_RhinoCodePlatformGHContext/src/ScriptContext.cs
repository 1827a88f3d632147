/*
 * Carries one script for a host script object and editor through language setup, build, execution
 * in run, debug or profile mode, and storage. A caller first initializes languages with
 * InitLanguages or InitLanguagesAsync, whose outcome LanguagesReady exposes. TryBeginExec then
 * caches and builds the Code against the script object's shared libraries and opens an execution
 * group. TryExecCode runs the code, or a caller action, in that mode, and EndExec disposes the
 * streams and the group. Errors go to the script object through AddError, and execution errors
 * also go to the editor; subclasses supply the build kind, group factories, change notifications
 * and language loading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Eto.Forms;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.GH.Context
{
  /// <summary>
  /// Generic over the script type; the new() constraint lets SetText create a script when none
  /// exists yet.
  /// </summary>
  public abstract class ScriptContext<TScript> where TScript : Script, new()
  {
    #region fields

    /// <summary>
    /// Host object that receives errors, progress, rebuild and recompute requests, and supplies the
    /// shared libraries and the base used when caching code.
    /// </summary>
    protected readonly IScriptObject m_scriptObj;
    /// <summary>
    /// Set after a debug execution ends with controls in the Disconnected state. While set, both
    /// TryExecCode overloads run in Run mode whatever the context's build kind is, until
    /// BeginSolution or EndSolution clears it.
    /// </summary>
    protected bool m_isDisconnected;

    #endregion fields

    #region methods

    /// <summary>
    /// Chosen per Code by the subclass; TryBeginExec uses it both to pick the context type and to
    /// decide which group to open.
    /// </summary>
    protected abstract BuildKind GetBuildKind(Code code);

    /// <summary>
    /// The single-argument group factories serve TryBeginExec, which opens a group tied to a
    /// context identity.
    /// </summary>
    protected abstract RunGroup CreateRunGroup(Code code);

    protected abstract DebugGroup CreateDebugGroup(Code code);

    protected abstract ProfileGroup CreateProfileGroup(Code code);

    /// <summary>
    /// These overloads receive the execution context and are used by the action-based TryExecCode,
    /// which opens the group in a using scope around the action.
    /// </summary>
    protected abstract RunGroup CreateRunGroup(Code code, RunContext context);

    protected abstract DebugGroup CreateDebugGroup(Code code, DebugContext context);

    protected abstract ProfileGroup CreateProfileGroup(Code code, ProfileContext context);

    /// <summary>
    /// Called by TryPrepareCode right after the script caches a new Code instance.
    /// </summary>
    protected abstract void OnCodeCreated(Code code);

    protected abstract void OnCodeChanged(Code code);

    /// <summary>
    /// Called by OnScriptChanged after a successful rebuild when the code specifies inputs or
    /// outputs; a null argument means that side was not specified.
    /// </summary>
    protected abstract void OnCodeChanged(Code code, IEnumerable<ScriptParamSpec> inputs = null, IEnumerable<ScriptParamSpec> outputs = null);

    protected abstract void OnScriptObjectChanged(Code code);

    /// <summary>
    /// Subclass hooks that do the actual loading; the public InitLanguages overloads call one of
    /// these and then check the registry.
    /// </summary>
    protected abstract void InitLanguages(LanguageQueryResponder responder, LanguageSpec languageSpec);

    protected abstract void InitLanguages(LanguageSpec languageSpec);

    protected abstract Task InitLanguagesAsync(LanguageQueryResponder responder, LanguageSpec languageSpec);

    protected abstract Task InitLanguagesAsync(LanguageSpec languageSpec);

    #endregion

    #region properties

    /// <summary>
    /// Null until a subclass sets it or SetText creates it, which is why most members check
    /// HasScript first.
    /// </summary>
    public TScript Script { get; protected set; }

    public IScriptEditor ScriptEditor { get; }

    public bool HasScript => Script != null;

    /// <returns>
    /// Returns true if the context has a script and the script has an editor.
    /// </returns>
    public bool HasEditor => ScriptEditor?.HasEditor ?? false;

    /// <returns>
    /// Returns true if the context has a script and the script has an editor that
    /// is visible, that is employing a visible UI object for editing.
    /// </returns>
    public bool HasVisibleEditor => ScriptEditor?.HasVisibleEditor ?? false;

    /// <summary>
    /// Completed by the language initialization paths; LanguagesReady hands its task to callers.
    /// </summary>
    protected readonly TaskCompletionSource<bool> m_initLock;

    /// <summary>
    /// Built anew on each read as a query over the global registry, keeping only languages that can
    /// execute and edit full scripts.
    /// </summary>
    public LanguageRegistryQuery SupportedLanguages
    {
      get
      {
        LanguageRegistryQuery
        query = RhinoCode.Languages
          .WherePasses(l => l.Capabilities.CanExecute && l.Capabilities.EditorKind == EditorKind.FullScript);

        return query;
      }
    }

    #endregion properties

    #region construction

    public ScriptContext(IScriptObject scriptObject, IScriptEditor scriptEditor)
    {
      m_scriptObj = scriptObject;
      ScriptEditor = scriptEditor;

      // Created incomplete here, so awaiting LanguagesReady waits until an initialization path
      // sets a result.
      m_initLock = new TaskCompletionSource<bool>();
    }

    #endregion construction

    #region access

    /// <summary>
    /// Reads only the Code the script has already cached and never creates one, unlike
    /// TryPrepareCode, which caches on demand; returns false with no script or no cached code.
    /// </summary>
    public bool TryGetCode(out Code code)
    {
      code = null;
      Code script_code = Script?.GetCode();

      if (script_code != null)
      {
        code = script_code;
        return true;
      }
      return false;
    }

    // Default caller implementation provides language spec from cached script.
    public virtual LanguageSpec GetLanguageSpec()
    {
      // Falls back to LanguageSpec.Any when no script is set.
      return Script?.LanguageSpec ?? LanguageSpec.Any;
    }

    // Default caller implementation provides default language from singleton of ScriptConfig.
    public virtual ILanguage GetDefaultLanguage()
    {
      // Tries three sources in order: the default spec configured in ScriptConfigs, then the
      // latest Python, then the first supported language. It returns null only when no supported
      // language is registered.
      ILanguage language;

      // If user specifies a language spec for default language in the $HOME/ScriptConfig.json
      if (ScriptConfigs.Current.DefaultLanguage != LanguageSpec.Any)
      {
        // QueryLatest picks the newest matching version; a configured spec that matches nothing
        // falls through to the Python step instead of failing.
        language = SupportedLanguages.QueryLatest(ScriptConfigs.Current.DefaultLanguage);

        if (language != null)
        {
          return language;
        }
      }

      // Fall back to Python as a language if user has not specified a spec or query fails
      language = SupportedLanguages.QueryLatest(LanguageSpec.Python);

      if (language != null)
      {
        return language;
      }

      // Final fall back to first registered language
      language = SupportedLanguages.Query().FirstOrDefault();

      if (language != null)
      {
        return language;
      }

      return null;
    }

    #endregion access

    #region implementation

    /// <summary>
    /// Throws instead of returning false when no script exists, so callers must make sure SetText
    /// or a subclass has set Script first.
    /// </summary>
    public virtual bool BeginEdit(Window window, CultureInfo culture, CultureInfo defaultCulture)
    {
      if (HasScript)
      {
        return ScriptEditor.BeginEdit(window, Script, culture, defaultCulture);
      }

      throw new Exception("Context does not have a script yet");
    }

    public virtual bool EndEdit()
    {
      // The script is disposed before the editor closes; the result is the editor's, or false when
      // no editor is attached.
      Script?.Dispose();
      return ScriptEditor?.EndEdit() ?? false;
    }

    public virtual void BeginSolution()
    {
      // Clearing the disconnect flag at solution start lets the build kind of the context apply
      // again.
      m_isDisconnected = false;
    }

    public virtual void EndSolution()
    {
      m_isDisconnected = false;
    }

    #region initialization

    /// <summary>
    /// Creates a context of the type matching the build kind, then applies the default settings
    /// below.
    /// </summary>
    public RunContext PrepareContext(BuildKind buildKind)
    {
      return PrepareContext(CreateContext(buildKind));
    }

    public RunContext PrepareContext(Code code, BuildKind buildKind)
    {
      return PrepareContext(code, CreateContext(buildKind));
    }

    /// <summary>
    /// Defaults for every prepared context: packages are restored with progress shown on the script
    /// object, caching is ephemeral and the code is not saved on run.
    /// </summary>
    public virtual RunContext PrepareContext(RunContext context)
    {
      context.RestorePackages = true;
      context.ProgressReporter = new ScriptRestoreProgressReporter(m_scriptObj);
      context.CachePolicy = CachePolicy.Ephemeral;
      context.SaveCode = false;
      return context;
    }

    public virtual RunContext PrepareContext(Code code, RunContext context)
    {
      PrepareContext(context);
      // Only stored code passes its storage's last state; unstored code gets null even when
      // Storage is set.
      context.StorageState = code.StoredStatus == StorageStatus.Stored ? code.Storage?.LastState : null;
      return context;
    }

    #endregion initialization

    #region lifecycle

    /// <summary>
    /// On success, execGroup and context are set and returned to the caller, which later passes
    /// them to EndExec. When preparation fails, context stays null and no build is tried.
    /// </summary>
    public virtual bool TryBeginExec(
      ContextIdentity contextId,
      out RunGroup execGroup, out RunContext context,
      out Diagnosis diagnosis)
    {
      execGroup = null;
      context = null;

      // Preparation fails when there is no script or caching fails; the error is reported without
      // a context because none exists yet.
      if (!TryPrepareCode(out Code code, out diagnosis))
      {
        m_scriptObj.AddError(diagnosis);
        return false;
      }

      var buildKind = GetBuildKind(code);
      context = PrepareContext(code, buildKind);

      try
      {
        if (TryBuildCode(code, context, out diagnosis))
        {
          // Earlier output is cleared only once the build succeeds, so a failed build leaves the
          // previous output visible in the editor.
          ScriptEditor.ClearOutput();

          // The Debug and Profile branches also reset the debug controls or the profiler after
          // opening the group, so each execution starts from a fresh state.
          switch (buildKind)
          {
            case BuildKind.Run:
              execGroup = code.RunWith(CreateRunGroup(code), contextId);
              break;
            case BuildKind.Debug:
              execGroup = code.DebugWith(CreateDebugGroup(code), contextId);
              code.DebugControls.Reset();
              break;
            case BuildKind.Profile:
              execGroup = code.ProfileWith(CreateProfileGroup(code), contextId);
              code.Profiler.Reset();
              break;
          }
          return true; // built successfully
        }
        else
        {
          // Compile failures reach both the editor, as a CompileException tied to the context id,
          // and the script object's error list.
          ScriptEditor.NotifyCompileError(
            code,
            context.Id,
            new CompileException(diagnosis));
          m_scriptObj.AddError(context, diagnosis);
          return false;
        }
      }
      catch (Exception e)
      {
        // Any exception during build or group creation becomes a one-entry error Diagnosis
        // carrying the exception message, so the caller still receives a diagnosis on this path.
        diagnosis = new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, e.Message));
        m_scriptObj.AddError(context, e);
        return false;
      }
    }

    /// <summary>
    /// Both delegate to the script object; ReCompute asks for a Run build.
    /// </summary>
    public Task ReBuild()
    {
      return m_scriptObj.ReBuild();
    }

    public Task ReCompute()
    {
      return m_scriptObj.ReCompute(BuildKind.Run);
    }

    #endregion lifecycle

    #region code execution

    // This is the main entry point for running code scripts.
    //  GH scripts go here the most.

    public bool TryExecCode(Code code, RunContext context, out string output, out Exception exception)
    {
      // Runs already built code in the context's mode. In each branch a ParamConvertException or
      // any other exception goes to the script object, and an ExecuteException also goes to the
      // editor unless it is a debug stop. Output then holds the collected stdout and stderr text,
      // and the result is true only when the call finished without throwing.
      exception = null;

      // Example: with a DebugContext and m_isDisconnected true, the Run case is taken, so code.Run
      // receives the DebugContext as a plain RunContext.
      switch (m_isDisconnected ? BuildKind.Run : context.BuildKind)
      {
        case BuildKind.Run:
          try
          {
            code.Run(context);
          }
          catch (ParamConvertException pcx)
          {
            m_scriptObj.AddError(context, pcx);
            output = GetOutput(context);
            exception = pcx;
            return false;
          }
          catch (ExecuteException ex)
          {
            if (!TryHandleKnownExceptions(context, ex))
            {
              m_scriptObj.AddError(context, ex);
              ScriptEditor.NotifyExecuteError(
                code,
                context.Id,
                ex);
            }
            output = GetOutput(context);
            exception = ex;
            return false;
          }
          catch (Exception otherException)
          {
            m_scriptObj.AddError(context, otherException);
            output = GetOutput(context);
            exception = otherException;
            return false;
          }
          break;

        case BuildKind.Debug:
          try
          {
            // CreateContext produces a DebugContext for the Debug kind, which this as-cast relies
            // on.
            code.Debug(context as DebugContext);
            // After a debug run, a Disconnected state switches later executions to Run mode until
            // a solution boundary clears the flag.
            m_isDisconnected = code.DebugControls.State == DebugControlsState.Disconnected;
          }
          catch (ParamConvertException pcx)
          {
            m_scriptObj.AddError(context, pcx);
            output = GetOutput(context);
            exception = pcx;
            return false;
          }
          catch (ExecuteException ex)
          {
            // A debug stop counts as a graceful end: TryHandleDebugStopException records it and
            // calls OnDebugStopped, and the editor is not notified.
            if (!TryHandleKnownExceptions(context, ex))
            {
              m_scriptObj.AddError(context, ex);
              ScriptEditor.NotifyExecuteError(
                code,
                context.Id,
                ex);
            }
            output = GetOutput(context);
            exception = ex;
            return false;
          }
          catch (Exception otherException)
          {
            m_scriptObj.AddError(context, otherException);
            output = GetOutput(context);
            exception = otherException;
            return false;
          }
          break;

        case BuildKind.Profile:
          try
          {
            code.Profile(context as ProfileContext);
          }
          catch (ParamConvertException pcx)
          {
            m_scriptObj.AddError(context, pcx);
            output = GetOutput(context);
            exception = pcx;
            return false;
          }
          catch (ExecuteException ex)
          {
            if (!TryHandleKnownExceptions(context, ex))
            {
              m_scriptObj.AddError(context, ex);
              ScriptEditor.NotifyExecuteError(
                code,
                context.Id,
                ex);
            }
            output = GetOutput(context);
            exception = ex;
            return false;
          }
          catch (Exception otherException)
          {
            m_scriptObj.AddError(context, otherException);
            output = GetOutput(context);
            exception = otherException;
            return false;
          }
          break;
      }

      output = GetOutput(context);
      return true;
    }

    /// <summary>
    /// Runs a caller action inside a group scope opened for this code and context, instead of
    /// calling code.Run. The using declaration disposes the scope when the try block exits,
    /// including when the action throws, before the catch runs. Exceptions other than parameter
    /// conversions are passed through code.Throw to get the ExecuteException used for the
    /// debug-stop check. The exception is written to the context streams before the output is
    /// collected.
    /// </summary>
    public bool TryExecCode(Action action, Code code, RunContext context, out string output, out Exception exception)
    {
      exception = null;

      switch (m_isDisconnected ? BuildKind.Run : context.BuildKind)
      {
        case BuildKind.Run:
          try
          {
            using var scope = code.RunWith(CreateRunGroup(code, context), context);

            action();
          }
          catch (ParamConvertException pcx)
          {
            m_scriptObj.AddError(context, pcx);
            context.TryWriteException(pcx);
            output = GetOutput(context);
            exception = pcx;
            return false;
          }
          catch (Exception otherException)
          {
            var e = code.Throw(context, otherException);
            if (!TryHandleKnownExceptions(context, e))
            {
              m_scriptObj.AddError(context, e);
              ScriptEditor.NotifyExecuteError(
                code,
                context.Id,
                e);
            }
            context.TryWriteException(e);
            output = GetOutput(context);
            exception = e;
            return false;
          }
          break; // disposes the run scope

        case BuildKind.Debug:
          try
          {
            var dbgContext = context as DebugContext;
            using var scope = code.DebugWith(CreateDebugGroup(code, dbgContext), dbgContext);

            action();
            // Same Disconnected check as the plain overload, made after the action returns.
            m_isDisconnected = code.DebugControls.State == DebugControlsState.Disconnected;
          }
          catch (ParamConvertException pcx)
          {
            m_scriptObj.AddError(context, pcx);
            context.TryWriteException(pcx);
            output = GetOutput(context);
            exception = pcx;
            return false;
          }
          catch (Exception otherException)
          {
            var e = code.Throw(context, otherException);
            if (!TryHandleKnownExceptions(context, e))
            {
              m_scriptObj.AddError(context, e);
              ScriptEditor.NotifyExecuteError(
                code,
                context.Id,
                e);
            }
            context.TryWriteException(e);
            output = GetOutput(context);
            exception = e;
            return false;
          }
          break; // disposes the debug scope

        case BuildKind.Profile:
          try
          {
            var prfContext = context as ProfileContext;
            using var scope = code.ProfileWith(CreateProfileGroup(code, prfContext), prfContext);

            action();
          }
          catch (ParamConvertException pcx)
          {
            m_scriptObj.AddError(context, pcx);
            context.TryWriteException(pcx);
            output = GetOutput(context);
            exception = pcx;
            return false;
          }
          catch (Exception otherException)
          {
            var e = code.Throw(context, otherException);
            if (!TryHandleKnownExceptions(context, e))
            {
              m_scriptObj.AddError(context, e);
              ScriptEditor.NotifyExecuteError(
                code,
                context.Id,
                e);
            }
            context.TryWriteException(e);
            output = GetOutput(context);
            exception = e;
            return false;
          }
          break; // disposes the profile scope
      }

      output = GetOutput(context);
      return true;
    }

    /// <summary>
    /// Streams come from the editor for the context's build kind; EndExec disposes them, and
    /// GetOutput reads them only when they are RunContextStream instances.
    /// </summary>
    public void PrepareStreams(RunContext context)
    {
      context.OutputStream = ScriptEditor.GetStandardOutput(context.BuildKind);
      context.ErrorStream = ScriptEditor.GetStandardError(context.BuildKind);
    }

    /// <summary>
    /// Build entry for a context the caller made; every failure, including a missing script, is
    /// reported to the script object together with that context.
    /// </summary>
    public bool TryBuildCode(RunContext context, out Diagnosis diagnosis)
    {
      if (TryPrepareCode(out Code code, out diagnosis))
      {
        if (TryBuildCode(code, context, out diagnosis))
        {
          return true;
        }
      }

      m_scriptObj.AddError(context, diagnosis);
      return false;
    }

    /// <summary>
    /// Disposes the output and error streams before the group; scope is used without a null check,
    /// so callers must pass the group from a successful TryBeginExec.
    /// </summary>
    public virtual void EndExec(RunGroup scope, RunContext context)
    {
      context.OutputStream?.Dispose();
      context.ErrorStream?.Dispose();
      scope.Dispose();
    }

    #endregion code execution

    #region model

    /// <summary>
    /// Copies the script object's shared libraries into the code only when their signature differs,
    /// so an unchanged set does not replace the code's library list before each build. The script
    /// then builds itself with the context.
    /// </summary>
    private bool TryBuildCode(Code code, RunContext context, out Diagnosis diagnosis)
    {
      // share libraries before auto-build
      var libraries = m_scriptObj.SharedLibraries.ToArray();
      if (code.Libraries.Signature != libraries.ComputeSignature())
      {
        code.Libraries.Set(libraries);
      }

      return Script.TryBuild(context, out diagnosis);
    }

    /// <summary>
    /// Returns Code.DefaultTitle when there is no script.
    /// </summary>
    public string GetTitle()
    {
      if (HasScript)
      {
        return Script.Title;
      }

      return Code.DefaultTitle;
    }

    /// <summary>
    /// Pushes the title to the script, the cached code and, when that code is stored in a
    /// ScriptStorage, the storage, so all three agree; with no script nothing changes.
    /// </summary>
    public void SetTitle(string title)
    {
      if (HasScript)
      {
        Script.Title = title;

        if (TryGetCode(out Code code))
        {
          code.Title = title;

          if (code.Storage is ScriptStorage scriptStorage)
          {
            scriptStorage.Title = title;
          }
        }
      }
    }

    /// <summary>
    /// Prefers the cached code's text over the script's own text, and returns an empty string when
    /// there is no script.
    /// </summary>
    public string GetText()
    {
      if (HasScript)
      {
        if (TryGetCode(out Code code))
        {
          return code.Text;
        }

        return Script.Text;
      }

      return string.Empty;
    }

    /// <summary>
    /// Null text becomes empty. With a script, the script and any cached code are both updated;
    /// without one, a new TScript holding the text is created, so HasScript is true for later
    /// calls.
    /// </summary>
    public void SetText(string text)
    {
      text = text ?? string.Empty;

      if (HasScript)
      {
        Script.Text = text;

        if (TryGetCode(out Code code))
        {
          code.Text.Set(text);
        }
      }
      else
      {
        // create a script instance, to call this from the IDE
        Script = new TScript() { Text = text };
      }
    }

    /// <summary>
    /// Forwards only when code is already cached; otherwise nothing happens.
    /// </summary>
    public void OnScriptObjectChanged()
    {
      if (TryGetCode(out Code code))
        OnScriptObjectChanged(code);
    }

    /// <summary>
    /// Reacts to edits by caching code if needed and asking its specifiers for parameter specs. The
    /// script is rebuilt only when the specs name inputs or outputs, and the subclass hears of the
    /// new parameters only after that build succeeds. A build failure is reported instead, and if
    /// TrySpecify fails nothing happens.
    /// </summary>
    public void OnScriptChanged()
    {
      if (TryPrepareCode(out Code code, out Diagnosis diag))
      {
        if (code.Text.Specifiers.TrySpecify(out ParamSpecResult data))
        {
          bool specInputs  = data.IsSpecifyingInputs;
          // OfType drops any spec that is not a ScriptParamSpec.
          var inputSpecs   = specInputs ? data.InputSpecs.OfType<ScriptParamSpec>() : Enumerable.Empty<ScriptParamSpec>();

          bool specOutputs = data.IsSpecifyingOutputs;
          var outputSpecs  = specOutputs ? data.OutputSpecs.OfType<ScriptParamSpec>() : Enumerable.Empty<ScriptParamSpec>();

          // when there are no param specs,
          //  there is no need to rebuild because no io is possible
          if (specInputs || specOutputs)
          {
            // PrepareContext already sets an ephemeral cache policy and a reporter; the reporter
            // is replaced here to show the building message.
            var context = PrepareContext(BuildKind.Run);
            context.ProgressReporter = new ScriptRestoreProgressReporter(m_scriptObj, "Building Script...");
            context.CachePolicy = CachePolicy.Ephemeral;
            if (Script.TryBuild(context, out Diagnosis build_diag))
            {
              // A side that was not specified is passed as null, not as an empty sequence.
              OnCodeChanged(code, specInputs ? inputSpecs : null, specOutputs ? outputSpecs : null);
            }
            else 
            {
              m_scriptObj.AddError(context, build_diag);
            }
          }
          else
          {
            OnCodeChanged(code);
          }
        }
      }
      else
      {
        m_scriptObj.AddError(diag);
      }
    }

    /// <summary>
    /// Writes back only code that is stored and whose storage is writable; unstored or read-only
    /// code is left as is.
    /// </summary>
    public virtual void Store()
    {
      // Script is inside a document!
      if (HasScript &&
          TryGetCode(out Code code) &&
          (StorageStatus.Stored == code.StoredStatus) &&
          !code.Storage.IsReadOnly)
      {
        code.Store();
      }
    }

    public virtual void ExpireCache()
    {
      Script?.ExpireCache();
    }

    #endregion model

    #region streams

    /// <summary>
    /// Clears the buffered content of RunContextStream streams, so a rerun with the same context
    /// starts empty; other stream types are left untouched.
    /// </summary>
    public void ResetStreams(RunContext context)
    {
      // reset streams, if any
      (context.OutputStream as RunContextStream)?.Reset();
      (context.ErrorStream as RunContextStream)?.Reset();
    }

    #endregion streams

    #region event handling

    /// <summary>
    /// Empty by default; OnDebugStopped is called from TryHandleDebugStopException when a debug
    /// stop is caught.
    /// </summary>
    protected virtual void OnExited(int exitCode)
    {

    }

    protected virtual void OnDebugStopped()
    {

    }

    #endregion event handling

    #endregion implementation

    #region helpers

    /// <summary>
    /// Any kind other than Debug or Profile gets a plain RunContext.
    /// </summary>
    protected virtual RunContext CreateContext(BuildKind buildKind)
    {
      RunContext context;

      switch (buildKind)
      {
        case BuildKind.Debug:
          context = new DebugContext(false, false);
          break;
        case BuildKind.Profile:
          context = new ProfileContext(false, false);
          break;
        default:
          context = new RunContext(false, false);
          break;
      }

      return context;
    }

    /// <summary>
    /// Returns the code the script has cached, or asks the script to cache one against the script
    /// object's base and then calls OnCodeCreated. It fails with a null diagnosis when there is no
    /// script, or with the script's diagnosis when caching fails.
    /// </summary>
    private bool TryPrepareCode(out Code code, out Diagnosis diagnosis)
    {
      diagnosis = null;

      code = Script?.GetCode();
      if (code == null)
      {
        if (HasScript &&
            Script.TryCacheCode(m_scriptObj.Base, out code, out diagnosis))
        {
          OnCodeCreated(code);
        }
        else
        {
          return false; // Build failed!
        }
      }

      return true;
    }

    /// <summary>
    /// Only Debug contexts have known exceptions; in other modes every ExecuteException counts as
    /// unhandled.
    /// </summary>
    private bool TryHandleKnownExceptions(RunContext context, ExecuteException ex)
    {
      return BuildKind.Debug == context.BuildKind &&
        TryHandleDebugStopException(context, ex);
    }
    /// <summary>
    /// Accepts a DebugStopException given directly or as the immediate inner exception; deeper
    /// nesting is not searched.
    /// </summary>
    private bool TryHandleDebugStopException(RunContext context, ExecuteException ex)
    {
      // Handle the stop after each run,
      //  that is a graceful stop we can expect.
      DebugStopException stopEx = ex as DebugStopException
        ?? ex.InnerException as DebugStopException;
      if (stopEx == null)
      {
        return false;
      }

      // OnDebugStopped runs before the stop is recorded on the script object.
      OnDebugStopped();

      // write to the console, consistent with the Debug-button behavior
      m_scriptObj.AddError(context, stopEx);

      return true;
    }

    /// <summary>
    /// Concatenates standard output and then error text with no separator; streams that are not
    /// RunContextStream add nothing, so the result can be empty but is never null.
    /// </summary>
    private static string GetOutput(RunContext context)
    {
      var sb = new StringBuilder();
      string std = (context.OutputStream as RunContextStream)?.GetContents();
      if (std != null)
      {
        sb.Append(std);
      }
      string err = (context.ErrorStream as RunContextStream)?.GetContents();
      if (err != null)
      {
        sb.Append(err);
      }
      return sb.ToString();
    }

    #endregion helpers

    #region language

    /// <summary>
    /// Callers await this instead of polling IsInitialized; the task completes at most once, so a
    /// later success after a false result does not change it.
    /// </summary>
    public Task<bool> LanguagesReady()
    {
      return m_initLock.Task;
    }

    /// <summary>
    /// Set only after a registry check finds the requested language; once true, both InitLanguages
    /// paths skip loading.
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Uses the script's language spec when a script exists, otherwise LanguageSpec.Any.
    /// </summary>
    public void InitLanguages(StatusResponder responder = null)
    {
      if (HasScript)
      {
        InitLanguages(Script.LanguageSpec, responder);
      }
      else
      {
        InitLanguages(LanguageSpec.Any, responder);
      }
    }

    /// <summary>
    /// Whether a responder was given decides which subclass hook runs, so loading progress can be
    /// reported through it.
    /// </summary>
    public void InitLanguages(LanguageSpec languageSpec, StatusResponder responder = null)
    {
      if (IsInitialized)
      {
        return;
      }

      if (responder != null)
      {
        InitLanguages(responder, languageSpec);
      }
      else
      {
        InitLanguages(languageSpec);
      }

      // Initialization counts as done only if the requested language is registered afterwards;
      // otherwise the next call tries again. Success also completes LanguagesReady.
      if (RhinoCode.Languages.QueryLatest(languageSpec) != null)
      {
        IsInitialized = true;
        m_initLock.TrySetResult(true);
      }
      else
      {
        m_scriptObj.AddError(new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, $"Language {languageSpec} is not registered")));
      }
    }

    /// <summary>
    /// Picks the spec the same way as the synchronous overload.
    /// </summary>
    public Task InitLanguagesAsync(StatusResponder responder = null)
    {
      if (HasScript)
      {
        return InitLanguagesAsync(Script.LanguageSpec, responder);
      }
      return InitLanguagesAsync(LanguageSpec.Any, responder);
    }

    /// <summary>
    /// Awaits the subclass hook before checking the registry, so the check sees any languages that
    /// the load registered.
    /// </summary>
    public async Task InitLanguagesAsync(LanguageSpec languageSpec, StatusResponder responder = null)
    {
      if (IsInitialized)
      {
        m_initLock.TrySetResult(true);
        return;
      }

      if (responder != null)
      {
        await InitLanguagesAsync(responder, languageSpec);
      }
      else
      {
        await InitLanguagesAsync(languageSpec);
      }

      if (RhinoCode.Languages.QueryLatest(languageSpec) != null)
      {
        IsInitialized = true;
      }
      else
      {
        m_scriptObj.AddError(new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, $"Language {languageSpec} is not registered")));
      }

      // Awaiters of LanguagesReady receive the outcome; TrySetResult keeps the first result and
      // ignores later calls. The synchronous InitLanguages completes it only on success, and an
      // early return when already initialized completes it with true.
      m_initLock.TrySetResult(IsInitialized);
    }

    /// <summary>
    /// Reports language loading progress either as Rhino console lines or through the script
    /// object's progress display, as RhinoCode.ReportProgressToConsole selects.
    /// </summary>
    public abstract class StatusResponder : LanguageQueryResponder
    {
      protected readonly IScriptObject m_scriptObj;
      public StatusResponder(IScriptObject scriptObj)
      {
        m_scriptObj = scriptObj;
      }

      public override void LoadProgressChanged(LanguageLoadProgressReport report)
      {
        // The message names the spec being loaded; in console mode only the text is written and
        // the progress value is dropped.
        string msg = $"Loading \"{report.LanguageSpec}\"";
        if (RhinoCode.ReportProgressToConsole)
        {
          RhinoApp.WriteLine(msg);
        }
        else
        {
          m_scriptObj.ShowProgress(report.Value, msg);
        }
      }

      public override void StatusChanged(ILanguage language, ProgressChangedEventArgs args)
      {
        if (RhinoCode.ReportProgressToConsole)
        {
          // Progress is read from the language's current status, not from args.
          RhinoApp.WriteLine(language.Status.Progress.Message);
        }
        else
        {
          m_scriptObj.ShowProgress(language.Status.Progress.Value, language.Status.Progress.Message);
        }
      }
    }

    #endregion language
  }
}
