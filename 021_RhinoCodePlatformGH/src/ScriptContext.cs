/*
 * Ties a script to a component and to its `ScriptEditor`. It runs the script's code in execute,
 * debug or profile mode, sends output to the editor, and turns failures into component messages. A
 * script must first be set through the `Script` setter or `ResetScript`; until then `WithCode`,
 * `TryGetCode` and the instance helpers return false, and `BeginEdit` throws. Construction checks
 * the language registry and subscribes to registration and status events, so the component
 * recomputes once languages become ready. The two-parameter subclass also asks the script for a
 * static instance and passes it to the caller's action.
 */
using System;
using System.Linq;

using Eto.Forms;

using Grasshopper.Kernel;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor;
using RhinoCodeEditor.Extensions;

using System.Diagnostics.CodeAnalysis;

namespace RhinoCodePlatform.GH
{
    /// <summary>
    /// A context with a script
    /// </summary>
    public abstract class ScriptContext<TScript>
        where TScript : Script
    {
        /// <summary>
        /// The component this context drives: its inputs and outputs, messages, and `ReCompute`
        /// calls.
        /// </summary>
        protected IScriptObject m_component;
        /// <summary>
        /// Stays null until the `Script` setter or `ResetScript` assigns it; most members check it
        /// and return early.
        /// </summary>
        protected TScript       m_script;

        /// <summary>
        /// Current script
        /// </summary>
        public TScript Script
        {
            get => m_script;

            // Null is ignored and the current script is kept. Each accepted script gets new code
            // created against the component's `Base`.
            protected set
            {
                if (value is null)
                    return;

                m_script = value;
                m_script.CreateCode(m_component.Base);
            }
        }

        public ScriptEditor ScriptEditor { get; }

        public bool HasScript => Script is not null;

        /// <summary>
        /// False both when there is no editor and when the editor has nothing visible.
        /// </summary>
        public bool HasVisibleEditor => ScriptEditor?.HasVisibleEditor == true;

        /// <summary>
        /// Builds the script for a language. `ResetScript` keeps the old script if this returns
        /// null.
        /// </summary>
        protected abstract TScript CreateScript(LanguageIdentity langId);

        public ScriptContext(IScriptObject scriptObject, ILibrary templates, ILibrary examples)
        {
            m_component = scriptObject;
            ScriptEditor = new ScriptEditor(scriptObject, templates, examples);

            // Runs at construction, so the component shows language errors before any script is
            // created.
            CheckLanguageStates();
        }

        /// <summary>
        /// Called when Script Editor UI begins edit session.
        /// </summary>
        public virtual void BeginEdit(Window window)
        {
            if (m_script is null)
                throw new Exception("Context does not have a script yet");


            ScriptEditor.BeginEdit(window, m_script);
        }

        /// <summary>
        /// Called when Script Editor UI ends edit session.
        /// </summary>
        public virtual void EndEdit()
        {
            ScriptEditor?.EndEdit();
        }

        /// <summary>
        /// Execute the action using the instance of runtime specific code.
        /// </summary>
        /// <param name="contextName">Name of the context this is created in</param>
        /// <param name="action">Action using the instance type</param>
        /// <returns>If execution happened or not.</returns>
        public bool WithCode(
            string contextName,
            Action<BuildKind, ExecuteContext, Code> action,
            out string output,
            bool allowDebug = true)
        {
            // Returns false without running anything when there is no code. Otherwise it picks a
            // mode, wraps the editor's streams, and calls the action inside that mode's scope.
            // Exceptions from the action are reported on the component and not rethrown, so the
            // result is still true.
            output = string.Empty;

            // check if code supports debugging.
            if (!TryGetCode(out var buildKind, out var code, allowDebug))
                return false;

            var standardOutput = new ScriptStream(this.ScriptEditor.StandardOutput);
            var standardError = new ScriptStream(this.ScriptEditor.StandardError);
            // A debug output stream exists only in Debug mode; it stays null otherwise, which is
            // why disposal uses `?.`.
            var debugOutput = BuildKind.Debug == buildKind ? new ScriptStream(this.ScriptEditor.DebugStandardOutput) : null;

            // The base `GetBuildKind` returns only Execute or Debug, so the Profile case runs only
            // when an override returns Profile.
            switch (buildKind)
            {
                case BuildKind.Execute:
                    using (var ctxScope = code.WithContext(new ExecuteContext(contextName)
                    {
                        OutputStream = standardOutput,
                        ErrorStream = standardError,
                        SaveCode = false,
                        EngineOptions = {
                                          { "python.keepScope", true }
                        }
                    }))
                    {
                        try
                        {
                            action(BuildKind.Execute, ctxScope.Context, code);
                        }
                        catch (Exception ex)
                        {
                            // The failure becomes a component message titled with the code's
                            // title, and execution continues to the output collection below.
                            m_component.AddExceptionMessage($"Error running script {code.Title}", ex);
                        }
                    }
                    break;

                case BuildKind.Debug:
                    using (var ctxScope = code.WithDebug(new DebugContext(contextName)
                    {
                        OutputStream = standardOutput,
                        ErrorStream = standardError,
                        SaveCode = false,
                        DebugOutputStream = debugOutput,
                        EngineOptions = {
                                          { "python.keepScope", true }
                                        }
                    }))
                    {
                        try
                        {
                            action(BuildKind.Debug, ctxScope.Context, code);
                        }
                        catch (Exception ex)
                        {
                            // A debugger stop becomes a "Debug Stopped" message instead of an
                            // exception report.
                            if (!HandleDebugException(ex))
                                m_component.AddExceptionMessage($"Error debugging script {code.Title}", ex);
                        }
                    }
                    break;

                case BuildKind.Profile:
                    using (var ctxScope = code.WithProfile(new ProfileContext(contextName)
                    {
                        OutputStream = standardOutput,
                        ErrorStream = standardError,
                        SaveCode = false,
                        EngineOptions = {
                                          { "python.keepScope", true }
                        }
                    }))
                    {
                        try
                        {
                            action(BuildKind.Profile, ctxScope.Context, code);
                        }
                        catch (Exception ex)
                        {
                            m_component.AddExceptionMessage($"Error profiling script {code.Title}", ex);
                        }
                    }
                    break;
            }

            // Standard output comes first and error text is appended with no separator; for
            // example, "done\n" and "boom" give "done\nboom".
            output = standardOutput.Contents + standardError.Contents;
            standardOutput?.Dispose();
            standardError?.Dispose();
            debugOutput?.Dispose();
            return true;
        }

        /// <summary>
        /// Runs caller-supplied code instead of the script's code, with streams that are not
        /// connected to the editor. Every recognised build kind runs the same plain execute scope,
        /// and the action always receives `BuildKind.Execute`.
        /// </summary>
        public bool WithCode(string contextName, Code code, Action<BuildKind, ExecuteContext> action, out string output)
        {
            output = string.Empty;

            // `allowDebug` is false, so the base rule can only give Execute here.
            var buildKind = GetBuildKind(code, false);
            var standardOutput = new ScriptStream(null);
            var standardError = new ScriptStream(null);

            switch (buildKind)
            {
                case BuildKind.Execute:
                case BuildKind.Debug:
                case BuildKind.Profile:
                    using (var ctxScope = code.WithContext(new ExecuteContext(contextName)
                    {
                        OutputStream = standardOutput,
                        ErrorStream = standardError,
                        SaveCode = false,
                        EngineOptions = {
                                          { "python.keepScope", true }
                        }
                    }))
                    {
                        try
                        {
                            action(BuildKind.Execute, ctxScope.Context);
                        }
                        catch (Exception ex)
                        {
                            // The message says "input script", which separates these failures from
                            // errors in the main script.
                            m_component.AddExceptionMessage($"Error running input script {code.Title}", ex);
                        }
                    }
                    break;
            }

            output = standardOutput.Contents + standardError.Contents;
            standardOutput?.Dispose();
            standardError?.Dispose();

            // Returns true even when the action threw, since the exception has already become a
            // component message.
            return true;
        }

        /// <summary>
        /// Does nothing when there is no script, because the overload returns on null code.
        /// </summary>
        public void UpdateParameters() => UpdateParameters(m_script?.GetCode());
        /// <summary>
        /// Resets the debugger controls or the profiler for the mode about to run, so state from an
        /// earlier run is cleared. It clears the editor output even when there is no script.
        /// </summary>
        public virtual void BeginRun()
        {
            // Reset profilers for debugging or profiling code
            if (TryGetCode(out var buildKind, out var code))
            {
                if (buildKind == BuildKind.Debug)
                {
                    code.DebugControls.Reset();
                }
                else if (buildKind == BuildKind.Profile)
                {
                    code.Profiler.Reset();
                }
            }

            ScriptEditor.ClearOutput();
        }
        public virtual void EndRun() { }

        public virtual void SetTitle(string title)
        {
            if (m_script is not null)
            {
                m_script.Title = title;

                var code = m_script.GetCode();
                if (code is not null)
                {
                    code.Title = title;

                    // Storage title is updated only when the code's storage is a `ScriptStorage`,
                    // which keeps script, code and storage titles the same.
                    if (code.Storage is ScriptStorage scriptStorage)
                        scriptStorage.Title = title;
                }
            }
        }

        /// <summary>
        /// Update code parameters (if they are different) to set ins and out parameters for the code.
        /// </summary>
        public virtual void UpdateParameters(Code code)
        {
            if (code is null) return;

            // Inputs
            var inputSignature = m_component.Inputs;
            // Inputs and outputs are compared and replaced separately, and only when their
            // signatures differ, so an unchanged component leaves the code's parameters alone.
            if (!code.Inputs.Signature.Equals(inputSignature.Signature))
                code.Inputs.Set(inputSignature);
            
            // Outputs
            var outputSignature = m_component.Outputs;
            if (!code.Outputs.Signature.Equals(outputSignature.Signature))
            {
                code.Outputs.Set(outputSignature);
            }                
        }
        public virtual void Store()
        {
            if (m_script is not null)
            {
                var code = m_script.GetCode();
                if (code is not null)
                {
                    code.Store();
                }
            }
        }

        public virtual void ResetScript(ILanguage lang, string title, string defaultText)
        {
            // A null language does nothing: messages are not cleared and no recompute happens.
            if (lang is null) return;

            // Messages are cleared first, so the readiness error below replaces any earlier
            // messages instead of piling up.
            m_component.ClearMessages();

            // Progress must be exactly 1, meaning fully initialized; any lower value stops the
            // reset without recomputing.
            if (lang.Status.CurrentState.Progress != 1F)
            {
                m_component.AddErrorMessage($"Language {lang.Id} is not yet ready or failed initialization");
                return;
            }

            var newScript = CreateScript(lang.Id);
            if (newScript is not null)
            {
                newScript.Title = title;

                // The existing code's text carries over when switching language; the default text
                // is used only when there was no code.
                var code = m_script?.GetCode();
                if (code is not null)
                {
                    newScript.Text = code.Text;
                }
                else if (!string.IsNullOrEmpty(defaultText))
                {
                    newScript.Text = defaultText;
                }

                // Assigns the field directly but creates the code the same way the `Script` setter
                // does.
                m_script = newScript;
                m_script.CreateCode(m_component.Base);
            }

            // Force OnCompute call to build.
            m_component.ReCompute();
        }

        /// <summary>
        /// Does nothing when there is no code; otherwise it clears the code's cache and recomputes
        /// the component.
        /// </summary>
        public virtual void ExpireCache()
        {
            var code = m_script?.GetCode();
            if (code is not null)
            {
                code.ExpireCache();
                m_component.ReCompute();
            }
        }

        /// <summary>
        /// Non-Execute modes are chosen only while the editor is visible. For example, with a
        /// visible editor, debuggable code and `allowDebug` false, the result moves from Debug back
        /// to Execute. A hidden editor always gives Execute.
        /// </summary>
        protected virtual BuildKind GetBuildKind(Code code, bool allowDebug = true)
        {
            var buildKind = BuildKind.Execute;

            if (ScriptEditor.HasVisibleEditor)
            {
                if (code.CanDebug)
                    buildKind = BuildKind.Debug;

                if (!allowDebug && BuildKind.Debug == buildKind)
                    buildKind = BuildKind.Execute;
            }
            return buildKind;
        }

        protected virtual void OnDebugStopped() { }

        /// <summary>
        /// When this returns false, `code` is null and `buildKind` is Execute. It returns true only
        /// when the script exists and has code.
        /// </summary>
        protected bool TryGetCode(
            out BuildKind buildKind,
            [MaybeNullWhen(false)] out Code code,
            bool allowDebug = true)
        {
            code = null;
            buildKind = BuildKind.Execute;

            var scriptCode = m_script?.GetCode();
            if (scriptCode is not null)
            {
                code = scriptCode;
                buildKind = GetBuildKind(code, allowDebug);
                return true;
            }

            return false;
        }

        protected bool HandleDebugException(Exception ex)
        {
            if (ex is null)
                return false;

            // Only the exception itself and its direct inner exception are checked; a stop wrapped
            // two levels deep is not recognised.
            if (ex is DebugStopException || ex.InnerException is DebugStopException)
            {
                OnDebugStopped();
                m_component.AddErrorMessage("Debug Stopped");
                return true;
            }

            // Other exceptions are only logged at debug level and return false, so the caller
            // still reports them on the component.
            RhinoCode.Logger.Debug($"Error debugging script\n{ex}");

            return false;
        }

        public void InitLanguages(Eto.Forms.Window parent)
        {
            // Shows a prompt on the parent window that waits on the status of any language.
            CodeEditor.PromptLanguageStatusWaits(parent, LanguageSpec.Any, true);
        }

        private void CheckLanguageStates()
        {
            // With an empty registry, the context subscribes to the next registration and shows an
            // error until it happens.
            if (!RhinoCode.Languages.Any())
            {
                RhinoCode.Languages.ItemRegistered += OnLanguageRegistered;
                m_component.AddErrorMessage("There are no registered languages.");
            }

            var notReadyQuery = RhinoCode.Languages.Where(l => l.Status.CurrentState.Progress != 1f);
            // Each language that is not fully initialized gets its own status subscription and
            // error message.
            if (notReadyQuery.Any())
            {
                foreach (var lang in notReadyQuery)
                {
                    lang.Status.StatusChanged += OnLanguageStatusChanged;
                    m_component.AddErrorMessage($"\"{lang.Id.GetTitle()}\" is not yet ready.");
                }
            }
        }

        private void OnLanguageRegistered(ILanguage item)
        {
            // Unsubscribes after the first registration. It clears the "no languages" message and
            // recomputes, so the component tries again.
            RhinoCode.Languages.ItemRegistered -= OnLanguageRegistered;
            m_component.ClearMessages();
            m_component.ReCompute();
        }

        private void OnLanguageStatusChanged(object sender, EventArgs args)
        {
            var lang = sender as ILanguage;
            if (lang is not null)
            {
                // Unsubscribes only once the language reaches full progress, so earlier status
                // changes keep the handler attached. Each language that becomes ready triggers its
                // own recompute.
                if (lang.Status.CurrentState.Progress == 1f)
                {
                    lang.Status.StatusChanged -= OnLanguageStatusChanged;
                    m_component.ReCompute();
                }
            }
        }
    }

    /// <summary>
    /// A context with a script made for a specific library, this way it can provide a static instance helper
    /// </summary>
    /// <typeparam name="TScript">This script type using TScriptInstance</typeparam>
    /// <typeparam name="TScriptInstance">The static instance type used to script</typeparam>
    public abstract class ScriptContext<TScript, TScriptInstance> : ScriptContext<TScript>
        where TScript : Script<TScriptInstance>
        where TScriptInstance : class
    {
        public ScriptContext(IScriptObject scriptObject, ILibrary templates, ILibrary examples) : base(scriptObject, templates, examples) { }

        /// <summary>
        /// Execute the action using the instance of runtime specific code.
        /// </summary>
        /// <param name="contextName">Name of the context this is created in</param>
        /// <param name="action">Action using the instance type</param>
        /// <returns>If execution happened or not.</returns>
        public bool WithInstance(string contextName, Action<Code, TScriptInstance> action, bool allowDebug = true)
        {
            // Scopes here come from the `Script`, not from the code, and no output streams are
            // attached. Exceptions from the action in Execute and Profile modes reach the caller,
            // while Debug mode catches them and reports them.
            if (!TryGetInstance(out var buildKind, out var code, out var instance, allowDebug))
                return false;

            switch (buildKind)
            {
                case BuildKind.Execute:
                    using (Script.WithContext(new ExecuteContext(contextName) { SaveCode = false, EngineOptions = {
                        { "python.keepScope", true }
                    }}))
                    {
                        action(code, instance);
                    }
                    break;

                case BuildKind.Debug:
                    using (Script.WithDebug(new DebugContext(contextName) { SaveCode = false, EngineOptions = {
                        { "python.keepScope", true }
                    }}))
                    {
                        try
                        {
                            action(code, instance);
                        }
                        catch (Exception ex)
                        {
                            if (!HandleDebugException(ex))
                                m_component.AddExceptionMessage($"Error debugging script {code.Title}", ex);
                        }
                    }
                    break;

                case BuildKind.Profile:
                    using (Script.WithProfile(new ProfileContext(contextName) { SaveCode = false, EngineOptions = {
                        { "python.keepScope", true }
                    }}))
                    {
                        action(code, instance);
                    }
                    break;
            }

            return true;
        }

        public bool WithInstance(string contextName, Action<BuildKind, ExecuteContext, Code, TScriptInstance> action, out string output, bool allowDebug = true)
        {
            // Follows `WithCode` but also passes the script's static instance. It returns false
            // when there is no code or no instance, and otherwise returns true even if the action
            // threw.
            output = string.Empty;

            if (!TryGetInstance(out var buildKind, out var code, out var instance, allowDebug))
                return false;

            if (instance is null)
                return false;

            var standardOutput = new ScriptStream(this.ScriptEditor.StandardOutput);
            var standardError = new ScriptStream(this.ScriptEditor.StandardError);
            // As in `WithCode`, the debug stream exists only in Debug mode.
            var debugOutput = BuildKind.Debug == buildKind ? new ScriptStream(this.ScriptEditor.DebugStandardOutput) : null;

            switch (buildKind)
            {
                case BuildKind.Execute:
                    using (var context = Script.WithContext(new ExecuteContext(contextName)
                    {
                        OutputStream = standardOutput,
                        ErrorStream = standardError, 
                        SaveCode = false,
                        EngineOptions = {
                                          { "python.keepScope", true }
                        }
                    }))
                    {
                        try
                        {
                            action(BuildKind.Execute, context.Context, code, instance);
                        }
                        catch (Exception ex)
                        {
                            m_component.AddExceptionMessage($"Error running script {code.Title}", ex);
                        }
                    }
                    break;

                case BuildKind.Debug:
                    using (var context = Script.WithDebug(new DebugContext(contextName)
                    {
                        OutputStream = standardOutput,
                        ErrorStream = standardError,
                        SaveCode = false,
                        DebugOutputStream = debugOutput,
                        EngineOptions = {
                                          { "python.keepScope", true }
                                        }
                    }))
                    {
                        try
                        {
                            action(BuildKind.Debug, context.Context, code, instance);
                        }
                        catch (Exception ex)
                        {
                            if (!HandleDebugException(ex))
                                m_component.AddExceptionMessage($"Error debugging script {code.Title}", ex);
                        }
                    }
                    break;

                case BuildKind.Profile:
                    using (var context = Script.WithProfile(new ProfileContext(contextName)
                    {
                        OutputStream = standardOutput,
                        ErrorStream = standardError,
                        SaveCode = false,
                        EngineOptions = {
                                          { "python.keepScope", true }
                        }
                    }))
                    {
                        try
                        {
                            action(BuildKind.Profile, context.Context, code, instance);
                        }
                        catch (Exception ex)
                        {
                            m_component.AddExceptionMessage($"Error profiling script {code.Title}", ex);
                        }
                    }
                    break;
            }

            // The combined output is stdout followed by stderr, collected before the streams are
            // disposed.
            output = standardOutput.Contents + standardError.Contents;
            standardOutput?.Dispose();
            standardError?.Dispose();
            debugOutput?.Dispose();
            return true;
        }

        protected bool TryGetInstance(
            [MaybeNullWhen(false)] out BuildKind buildKind,
            [MaybeNullWhen(false)] out Code code, 
            [MaybeNullWhen(false)] out TScriptInstance instance, 
            bool allowDebug = true)
        {
            // `buildKind` and `code` keep whatever `TryGetCode` set, even when this method then
            // returns false.
            instance = null;

            if (TryGetCode(out buildKind, out code, allowDebug))
            {
                // Get static instance (replaces Component of CPython and Component_CS/VB)
                try
                {
                    // Asks the script for the instance that matches the chosen build kind.
                    var instanceObj = Script.GetInstance(buildKind);
                    if (instanceObj is not null)
                    {
                        instance = instanceObj;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure while getting the instance becomes a component message and the
                    // method returns false; a null instance also returns false, but without a
                    // message.
                    m_component.AddExceptionMessage($"Failed to get instance from script", ex);
                }
            }


            return false;
        }
    }
}
