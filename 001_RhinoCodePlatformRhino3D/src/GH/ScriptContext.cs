/*
 * Runs a Grasshopper script object's script through a build-and-execute lifecycle. The script is
 * turned into runnable Code on first need, built with the script object's libraries, and then run,
 * debugged or profiled. Errors and diagnostics go to the script object, and captured output comes
 * back as a string. The usual call order is TryBeginExec, which creates a context of the chosen
 * build kind and opens a scope, then PrepareStreams, then ExecCode or ExecInvoke, then EndExec,
 * which disposes the streams and the scope. Text and title edits are copied into both the script
 * and its code, and OnScriptChanged re-reads parameter specifications and tells subclasses what
 * changed. Language startup is attempted until a matching language is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Registry;

using Eto.Forms;

namespace RhinoCodePlatform.Rhino3D.GH
{
    /// <summary>
    /// The new() constraint lets SetText create a script when none exists yet. Subclasses choose
    /// the build kind and handle the code-change callbacks.
    /// </summary>
    public abstract class ScriptContext<TScript>
        where TScript : Script, new()
    {
        /// <summary>
        /// The host object shared by every method here: it receives error messages, diagnostics,
        /// exceptions and progress, and it supplies the libraries and the Base used to create code.
        /// </summary>
        protected readonly IScriptObject m_scriptObj;

        /// <summary>
        /// Null until SetText creates a script or a subclass assigns one. HasScript and null checks
        /// guard its use in the accessors below.
        /// </summary>
        public TScript Script { get; protected set; }
        public ScriptEditor ScriptEditor { get; }

        public bool HasScript => Script != null;
        /// <summary>
        /// False both when the editor is missing and when it reports no visible editor, never null.
        /// </summary>
        public bool HasVisibleEditor => ScriptEditor?.HasVisibleEditor == true;


        /// <summary>
        /// Keeps only registered languages that can execute and whose editor kind is a plain text
        /// editor.
        /// </summary>
        public LanguageRegistry SupportedLanguages
            => RhinoCode.Languages.Where(
                l => l.Capabilities.CanExecute == true
                && l.Capabilities.EditorKind == Rhino.Runtime.Code.Editing.EditorKind.TextEditor);

        /// <summary>
        /// The editor is built here from the same script object and the template and example
        /// libraries, so ScriptEditor is set from construction on.
        /// </summary>
        public ScriptContext(IScriptObject scriptObject, ILibrary templates, ILibrary examples)
        {
            m_scriptObj = scriptObject;
            ScriptEditor = new ScriptEditor(scriptObject, templates, examples);
        }

        /// <summary>
        /// Throws instead of returning false when no script exists; otherwise the result comes from
        /// the editor.
        /// </summary>
        public virtual bool BeginEdit(Window window)
        {
            if (Script == null)
            {
                throw new Exception("Context does not have a script yet");
            }
            return ScriptEditor.BeginEdit(window, Script);
        }

        /// <summary>
        /// Disposes the script before closing the editor. The result is false when the editor is
        /// missing or reports failure.
        /// </summary>
        public virtual bool EndEdit()
        {
            Script?.Dispose();
            return ScriptEditor?.EndEdit() == true;
        }

        /// <summary>
        /// Empty hook for subclasses, run before a solution; EndSolution is its counterpart.
        /// </summary>
        public virtual void BeginSolution()
        {
        }
        public virtual void EndSolution()
        {
        }

        /// <summary>
        /// Subclasses pick Run, Debug or Profile; TryBeginExec uses this to choose both the context
        /// type and the scope it opens.
        /// </summary>
        protected abstract BuildKind GetBuildKind(Code code);

        /// <summary>
        /// Called once, right after TryPrepareCode has cached new code and added this assembly as a
        /// reference.
        /// </summary>
        protected abstract void OnCodeCreated(Code code);
        protected abstract void OnCodeChanged(Code code);

        /// <summary>
        /// Called after a successful build when specifiers declare inputs or outputs; a null list
        /// means that side was not specified.
        /// </summary>
        protected abstract void OnCodeChanged(Code code, IEnumerable<ScriptParamSpec> inputs = null, IEnumerable<ScriptParamSpec> outputs = null);
        /// <summary>
        /// Reached through the public OnScriptObjectChanged only when code already exists.
        /// </summary>
        protected abstract void OnScriptObjectChanged(Code code);

        /// <summary>
        /// Returns false both with no script and with a script that has not created code yet;
        /// unlike TryPrepareCode, it never creates code.
        /// </summary>
        public bool TryGetCode(out Code code)
        {
            code = null;
            if (Script?.GetCode() is Code scriptCode)
            {
                code = scriptCode;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Shared run defaults: packages are restored with progress shown on the script object,
        /// code is not saved, the Python scope-keeping option is on, struct marshalling is off for
        /// inputs and outputs, and caching is on demand. The same instance is returned for
        /// chaining.
        /// </summary>
        public virtual RunContext PrepareContext(RunContext context)
        {
            context.RestorePackages = true;
            context.ProgressReporter = new ScriptRestoreProgressReporter(m_scriptObj);
            context.SaveCode = false;
            context.Options["python.keepScope"] = true;
            context.Options["grasshopper.inputs.marshaller.asStructs"] = false;
            context.Options["grasshopper.outputs.marshaller.asStructs"] = false;
            context.CachePolicy = CachePolicy.OnDemand;
            return context;
        }

        public virtual RunContext PrepareContext(Code code, RunContext context)
        {
            PrepareContext(context);
            // Only stored code passes its storage's last state; unsaved code, or stored code
            // without storage, gets null.
            context.StorageState = code.StoredStatus == StorageStatus.Stored ? code.Storage?.LastState : null;
            return context;
        }

        /// <summary>
        /// Makes sure code exists, reads the build kind, creates the matching context, builds,
        /// clears editor output and opens a scope with the matching RunWith, DebugWith or
        /// ProfileWith call. On success the caller owns execGroup and context and must hand them to
        /// EndExec. On any failure the problem is reported to the script object, false is returned
        /// and execGroup stays null.
        /// </summary>
        public virtual bool TryBeginExec(out RunGroup execGroup, out RunContext context)
        {
            execGroup = null;
            context = null;

            if (Script == null)
            {
                return false;
            }

            if (!TryPrepareCode(out var code, out var errMsg))
            {
                m_scriptObj.AddErrorMessage(errMsg);
                return false;
            }

            var buildKind = GetBuildKind(code);
            try
            {
                switch (buildKind)
                {
                    case BuildKind.Run:
                        // Each case creates the context subtype that ExecCode and ExecInvoke later
                        // cast to for Debug and Profile, so the build kind and the context type
                        // must agree.
                        context = PrepareContext(code, new RunContext());
                        break;
                    case BuildKind.Debug:
                        context = PrepareContext(code, new DebugContext());
                        break;
                    case BuildKind.Profile:
                        context = PrepareContext(code, new ProfileContext());
                        break;
                }
                if (TryBuildCode(code, context, out var diagnostics))
                {
                    // Editor output is cleared only when a build has succeeded and execution is
                    // about to start.
                    ScriptEditor.ClearOutput();
                    switch (buildKind)
                    {
                        case BuildKind.Run:
                            execGroup = code.RunWith("<scope>");
                            break;
                        case BuildKind.Debug:
                            execGroup = code.DebugWith("<scope>");
                            // Debug controls are reset after the scope is opened, and the profiler
                            // likewise below, so each execution starts with fresh stepping or
                            // timing state.
                            code.DebugControls.Reset();
                            break;
                        case BuildKind.Profile:
                            execGroup = code.ProfileWith("<scope>");
                            code.Profiler.Reset();
                            break;
                    }
                    return true;
                }
                else
                {
                    // On a failed build the diagnostics go to the script object and false is
                    // returned below.
                    m_scriptObj.AddDiagnostics(diagnostics);
                }
            }
            catch (Exception ex)
            {
                // Exceptions while preparing the context or building are reported here, not
                // rethrown.
                m_scriptObj.AddExceptionMessage("Error begin run", ex);
            }
            return false;
        }

        public void ReBuild()
        {
            m_scriptObj.ReBuild();
        }

        /// <summary>
        /// Always requests a plain Run, whatever GetBuildKind would choose.
        /// </summary>
        public void ReCompute()
        {
            m_scriptObj.ReCompute(BuildKind.Run);
        }

        /// <summary>
        /// Runs the code once in the mode given by context.BuildKind. Every exception is sorted
        /// into three groups: parameter conversion reports just its message, execution errors also
        /// notify the editor, and anything else is reported as unknown. Output is gathered on each
        /// path, so text printed before a failure still reaches the caller. Returns true only when
        /// the call finishes without throwing.
        /// </summary>
        public bool ExecCode(Code code, RunContext context, out string output)
        {
            switch (context.BuildKind)
            {
                case BuildKind.Run:
                    try
                    {
                        code.Run(context);
                    }
                    catch (ParamConvertException ex)
                    {
                        m_scriptObj.AddErrorMessage(ex.Message);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (ExecuteException ex)
                    {
                        ScriptEditor.NotifyExecuteError(code, ex);
                        m_scriptObj.AddExceptionMessage("Error running script", ex);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        m_scriptObj.AddExceptionMessage("Unknown error running script", ex);
                        output = GetOutput(context);
                        return false;
                    }
                    break;

                case BuildKind.Debug:
                    try
                    {
                        // The cast needs a DebugContext, as TryBeginExec creates for Debug; any
                        // other context type throws here and is reported by the last handler as an
                        // unknown debugging error.
                        code.Debug((DebugContext)context);
                    }
                    catch (ParamConvertException ex)
                    {
                        m_scriptObj.AddErrorMessage(ex.Message);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (ExecuteException ex)
                    {
                        // A debug session the user stopped is reported only as a stop message;
                        // other execution errors are logged, reported and passed to the editor.
                        if (!TryHandleDebugException(ex))
                        {
                            RhinoCode.Logger.Debug($"Error debugging script\n{ex}");
                            m_scriptObj.AddExceptionMessage("Error debugging script", ex);
                            ScriptEditor.NotifyExecuteError(code, ex);
                        }
                        output = GetOutput(context);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        m_scriptObj.AddExceptionMessage("Unknown error debugging script", ex);
                        output = GetOutput(context);
                        return false;
                    }
                    break;

                case BuildKind.Profile:
                    try
                    {
                        // The cast needs a ProfileContext, which TryBeginExec creates for Profile.
                        code.Profile((ProfileContext)context);
                    }
                    catch (ParamConvertException ex)
                    {
                        m_scriptObj.AddErrorMessage(ex.Message);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (ExecuteException ex)
                    {
                        ScriptEditor.NotifyExecuteError(code, ex);
                        m_scriptObj.AddExceptionMessage("Error profiling script", ex);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        m_scriptObj.AddExceptionMessage("Unknown error profiling script", ex);
                        output = GetOutput(context);
                        return false;
                    }
                    break;
            }
            output = GetOutput(context);
            return true;
        }

        /// <summary>
        /// Like ExecCode, but runs a caller-supplied action inside a scope opened on the code with
        /// the given context and disposed when the action returns. Exceptions other than parameter
        /// conversion are first passed through code.Throw, and the exception it returns is the one
        /// reported. Every exception is also written to the context with TryWriteException before
        /// output is collected.
        /// </summary>
        public bool ExecInvoke(Action action, Code code, RunContext context, out string output)
        {
            switch (context.BuildKind)
            {
                case BuildKind.Run:
                    try
                    {
                        using (code.RunWith(context, true))
                        {
                            action();
                        }
                    }
                    catch (ParamConvertException ex)
                    {
                        m_scriptObj.AddErrorMessage(ex.Message);
                        context.TryWriteException(ex);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        // Only the exception returned by code.Throw reaches the editor, the script
                        // object and the context; the raw one is not reported.
                        var rex = code.Throw(context, ex);
                        ScriptEditor.NotifyExecuteError(code, rex);
                        m_scriptObj.AddExceptionMessage("Error running script", rex);
                        context.TryWriteException(rex);
                        output = GetOutput(context);
                        return false;
                    }
                    break;

                case BuildKind.Debug:
                    try
                    {
                        using (code.DebugWith((DebugContext)context, true))
                        {
                            action();
                        }
                    }
                    catch (ParamConvertException ex)
                    {
                        m_scriptObj.AddErrorMessage(ex.Message);
                        context.TryWriteException(ex);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        var rex = code.Throw(context, ex);
                        // Debug stops are recognised on the exception returned by code.Throw,
                        // directly or through its inner exception.
                        if (!TryHandleDebugException(rex))
                        {
                            RhinoCode.Logger.Debug($"Error debugging script\n{rex}");
                            m_scriptObj.AddExceptionMessage("Error debugging script", rex);
                            ScriptEditor.NotifyExecuteError(code, rex);
                        }
                        context.TryWriteException(rex);
                        output = GetOutput(context);
                        return false;
                    }
                    break;

                case BuildKind.Profile:
                    try
                    {
                        using (code.ProfileWith((ProfileContext)context, true))
                        {
                            action();
                        }
                    }
                    catch (ParamConvertException ex)
                    {
                        m_scriptObj.AddErrorMessage(ex.Message);
                        context.TryWriteException(ex);
                        output = GetOutput(context);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        var rex = code.Throw(context, ex);
                        ScriptEditor.NotifyExecuteError(code, rex);
                        m_scriptObj.AddExceptionMessage("Error profiling script", rex);
                        context.TryWriteException(rex);
                        output = GetOutput(context);
                        return false;
                    }
                    break;
            }
            output = GetOutput(context);
            return true;
        }

        /// <summary>
        /// The editor supplies one output stream and one error stream per build kind. EndExec
        /// disposes them, and GetOutput and ResetStreams act on them only when they are
        /// RunContextStream instances.
        /// </summary>
        public void PrepareStreams(RunContext context)
        {
            context.OutputStream = ScriptEditor.GetStandardOutput(context.BuildKind);
            context.ErrorStream = ScriptEditor.GetStandardError(context.BuildKind);
        }

        /// <summary>
        /// The public overload first makes sure code exists. If it cannot be created, the error
        /// message goes to the script object, diagnostics stay null and false is returned.
        /// </summary>
        public bool TryBuildCode(RunContext context, out DiagnosticSet diagnostics)
        {
            diagnostics = null;
            if (TryPrepareCode(out var code, out var errMsg))
            {
                return TryBuildCode(code, context, out diagnostics);
            }
            else
            {
                m_scriptObj.AddErrorMessage(errMsg);
            }
            return false;
        }

        /// <summary>
        /// Disposes both streams and then the scope opened by TryBeginExec. Scope must not be null,
        /// so call this only after TryBeginExec returned true.
        /// </summary>
        public virtual void EndExec(RunGroup scope, RunContext context)
        {
            context.OutputStream?.Dispose();
            context.ErrorStream?.Dispose();
            scope.Dispose();
        }

        /// <summary>
        /// Without a script this falls back to Code.DefaultTitle.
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
        /// The title goes to the script, to its code when it exists, and to the code's storage when
        /// that is a ScriptStorage. Without a script nothing changes.
        /// </summary>
        public void SetTitle(string title)
        {
            if (HasScript)
            {
                Script.Title = title;

                if (TryGetCode(out var code))
                {
                    code.Title = title;

                    if (code.Storage is ScriptStorage storage)
                    {
                        storage.Title = title;
                    }
                }
            }
        }

        /// <summary>
        /// Code text is preferred when code exists, then script text; with no script the result is
        /// empty.
        /// </summary>
        public string GetText()
        {
            if (HasScript)
            {
                if (TryGetCode(out var code))
                {
                    return code.Text;
                }
                return Script.Text;
            }
            return string.Empty;
        }

        public void SetText(string text)
        {
            // Null becomes empty, so neither the script nor the code ever receives null text.
            text ??= string.Empty;

            // first set script text to indicate it has changed
            // this will allow views to be notified
            if (HasScript)
            {
                Script.Text = text;

                // then assign code text, the text could be the same for views
                // this will allow environment to update the script contents
                if (TryGetCode(out var code))
                {
                    code.Text.Set(text);
                }
            }
            else
            {
                // The new script has no code yet; TryPrepareCode creates it on the next build or
                // change.
                Script = new TScript { Text = text };
            }
        }

        /// <summary>
        /// Does nothing while no code has been created.
        /// </summary>
        public void OnScriptObjectChanged()
        {
            if (TryGetCode(out var code))
            {
                OnScriptObjectChanged(code);
            }
        }

        /// <summary>
        /// Re-reads parameter specifications from the code's text specifiers. If inputs or outputs
        /// are specified, the code is built first and subclasses get the spec lists only when that
        /// build succeeds; otherwise they get the plain change notice. The code cache is expired
        /// afterwards, even after a failed build, but nothing runs when specifying fails.
        /// </summary>
        public void OnScriptChanged()
        {
            if (TryPrepareCode(out var code, out var errMsg))
            {
                if (code.Text.Specifiers.TrySpecify(out ParamSpecResult specifications))
                {
                    bool hasInputs = specifications.IsSpecifyingInputs;
                    // OfType drops any input spec that is not a ScriptParamSpec; the outputs below
                    // are filtered the same way.
                    var inputs = hasInputs ? specifications.InputSpecs.OfType<ScriptParamSpec>() : Enumerable.Empty<ScriptParamSpec>();
                    bool hasOutputs = specifications.IsSpecifyingOutputs;
                    var outputs = hasOutputs ? specifications.OutputSpecs.OfType<ScriptParamSpec>() : Enumerable.Empty<ScriptParamSpec>();
                    if (hasInputs || hasOutputs)
                    {
                        // A separate build context with its own progress text; it restores
                        // packages and does not save code, like the run defaults.
                        var ctx = new BuildContext()
                        {
                            RestorePackages = true,
                            ProgressReporter = new ScriptRestoreProgressReporter(m_scriptObj, "Building Script..."),
                            SaveCode = false
                        };

                        if (code.TryBuild(ctx, out var diagnostics))
                        {
                            OnCodeChanged(code, hasInputs ? inputs : null, hasOutputs ? outputs : null);
                        }
                        else
                        {
                            m_scriptObj.AddDiagnostics(diagnostics);
                        }
                    }
                    else
                    {
                        OnCodeChanged(code);
                    }
                    // expire script cache, but not recompute output
                    code.ExpireCache();
                    return;
                }
            }
            else
            {
                m_scriptObj.AddErrorMessage(errMsg);
            }
        }

        /// <summary>
        /// Writes back only code that came from storage whose storage is writable; unsaved or
        /// read-only code is left alone.
        /// </summary>
        public virtual void Store()
        {
            if (HasScript && TryGetCode(out var code)
                && code.StoredStatus == StorageStatus.Stored && !code.Storage.IsReadOnly)
            {
                code.Store();
            }
        }

        /// <summary>
        /// Unlike OnScriptChanged, which only expires the code cache, this expires the script's
        /// cache and also asks the script object to recompute.
        /// </summary>
        public virtual void ExpireCache()
        {
            Script?.ExpireCache();
            ReCompute();
        }

        /// <summary>
        /// Only streams that are RunContextStream instances are reset; any other stream is left as
        /// it is.
        /// </summary>
        public void ResetStreams(RunContext context)
        {
            (context.OutputStream as RunContextStream)?.Reset();
            (context.ErrorStream as RunContextStream)?.Reset();
        }

        #region Build and Execute Code

        /// <summary>
        /// Sets the context, restore and build project code.
        /// </summary>
        /// <returns>True if project builds successfully, otherwise false</returns>
        private bool TryBuildCode(Code code, RunContext context, out DiagnosticSet diagnostics)
        {
            // A snapshot of the script object's libraries, used both for the signature check and
            // for assignment.
            var libs = m_scriptObj.Libraries.ToArray();

            // only set if there are changes
            if (code.Libraries.Signature != Rhino.Runtime.Code.LibraryExtensions.ComputeSignature(libs))
            {
                code.Libraries.Set(libs);
            }

            // The build itself goes through the script; the code parameter is used only to sync
            // libraries.
            return Script.TryBuild(context, out diagnostics);
        }

        /// <summary>
        /// Returns the script's existing code, or creates and caches new code from the script
        /// object's Base. A failed creation returns false with the error message. Script must be
        /// set before this is called.
        /// </summary>
        private bool TryPrepareCode(out Code code, out string errMsg)
        {
            errMsg = null;
            code = Script.GetCode();
            if(code == null)
            {
                if (Script.TryCacheCode(m_scriptObj.Base, out code, out errMsg))
                {
                    // the C# code hard-reference for Grasshopper components requires access to this assembly type
                    code.References.Add(this.GetType().Assembly);
                    OnCodeCreated(code);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true for a debug stop, found directly or as the inner exception. It then calls
        /// OnDebugStopped and adds a stop message, so callers skip logging and editor notification.
        /// </summary>
        private bool TryHandleDebugException(ExecuteException ex)
        {
            if (ex is DebugStopException || ex.InnerException is DebugStopException)
            {
                OnDebugStopped();
                m_scriptObj.AddErrorMessage("Debug Stopped");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Standard output comes first, then error output, joined with no separator; for example
        /// "a\n" and "err" give "a\nerr". Streams that are not RunContextStream add nothing.
        /// </summary>
        private static string GetOutput(RunContext context)
        {
            var strBuilder = new StringBuilder();
            if ((context.OutputStream as RunContextStream)?.GetContents() is string str)
            {
                strBuilder.Append(str);
            }
            if ((context.ErrorStream as RunContextStream)?.GetContents() is string errs)
            {
                strBuilder.Append(errs);
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Empty hook for subclasses, called when a debug session is stopped.
        /// </summary>
        protected virtual void OnDebugStopped()
        {
        }

        #endregion

        #region ScriptLanguages
        /// <summary>
        /// Set only when a matching language is found after startup; it stays false on failure, so
        /// later calls try again.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Uses the script's language spec, or LanguageSpec.Any when there is no script.
        /// </summary>
        public void InitLanguages(bool ghProgress = false)
        {
            if(HasScript)
            {
                InitLanguages(Script.LanguageSpec, ghProgress);
            }
            else
            {
                InitLanguages(LanguageSpec.Any, ghProgress);
            }
        }

        /// <summary>
        /// With ghProgress, startup uses a responder that shows language progress on the script
        /// object; otherwise the other Registrar overload is used. Success is then checked with
        /// QueryLatest, and a missing language is reported as an error.
        /// </summary>
        public void InitLanguages(LanguageSpec languageSpec, bool ghProgress = false)
        {
            if (IsInitialized)
            {
                return;
            }
            if (ghProgress)
            {
                Registrar.StartScriptingLanguages(new StatusResponder(m_scriptObj), languageSpec, ghProgress);
            }
            else
            {
                Registrar.StartScriptingLanguages(languageSpec, true);
            }
            if(RhinoCode.Languages.QueryLatest(languageSpec) != null)
            {
                IsInitialized = true;
            }
            else
            {
                m_scriptObj.AddErrorMessage($"Language {languageSpec} is not registered");
            }
        }
        /// <summary>
        /// Turns each language status change into a progress value and message on the script
        /// object.
        /// </summary>
        private sealed class StatusResponder : ProgressStatusResponder
        {
            private readonly IScriptObject _scriptObj;
            public StatusResponder(IScriptObject scriptObj)
            {
                _scriptObj = scriptObj;
            }
            public override void StatusChanged(ILanguage language, ProgressChangedEventArgs args)
            {
                _scriptObj.ShowProgress(language.Status.Progress.Value, language.Status.Progress.Message);
            }
        }
        #endregion
    }
}
