/*
 * Runs, debugs or profiles the active code. UpdateState enables these commands only while code is
 * being edited, can run, is not previewed and no group is executing. The nested context classes
 * each wrap one execution. Building a context clears the terminal, dismisses the notification,
 * stages the code and may store it. Callers can then restore packages with RestoreCodeAsync before
 * calling RunCode, DebugCode or ProfileCode. Each run builds its own output and error streams and
 * a context prepared by a project or language server. The state-code variants tie their begin and
 * end triggers to a specific state code and send run telemetry on dispose.
 */
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels.Consoles;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands
{
    abstract partial class WithCodeExecutableCommand : WithEditorReadyCommand
    {
        /// <summary>
        /// Enablement is re-evaluated on changes to the editor state, the active code, the active
        /// project or the preview, because UpdateState reads all of these.
        /// </summary>
        public override StateScope StateScope { get; protected set; } =
            StateScope.CurrentStateChange |
            StateScope.ActiveCodeChange |
            StateScope.ActiveProjectChange |
            StateScope.PreviewChanged;

        /// <summary>
        /// Outside EditingCode the command is disabled. Inside it, the code's CanRun is narrowed by
        /// the project entry's CanExecute when the active project finds this code id; code not
        /// found in the project relies on CanRun alone. For example, CanRun true and CanExecute
        /// false give disabled. A preview disables the command while editing, and a running group
        /// disables it in every state.
        /// </summary>
        public override void UpdateState(RCE rce)
        {
            var state = rce.ActiveState;
            if (state.CurrentState == EditorState.EditingCode)
            {
                var supportRun = false;
                var stateCode = rce.ActiveState.ActiveCode;
                if (stateCode is not null)
                {
                    var code = stateCode.Code;

                    supportRun = code.CanRun;
                    var project = rce.ActiveState.ActiveProject?.Project;
                    var projectCode = project?.Find(code.Id);
                    if (projectCode is not null)
                    {
                        supportRun &= projectCode.CanExecute;
                    }
                }
                Enabled = supportRun && !state.HasPreview;
            }
            else
            {
                Enabled = false;
            }
            Enabled &= !rce.ActiveState.IsGroupExecuting;
        }

        /// <summary>
        /// The default accepts only synchronous requests; subclasses can override it to accept
        /// async ones.
        /// </summary>
        protected virtual bool IsAsyncEnabled(bool async) => !async;

        /// <summary>
        /// Shared setup for one execution. The constructor clears the terminal view and dismisses
        /// the active notification, so each run starts with an empty terminal. Dispose follows the
        /// standard pattern with an empty hook for subclasses.
        /// </summary>
        protected abstract class ExecuteContext : IDisposable
        {
            protected readonly RCE m_rce;
            protected readonly TerminalTray m_terminal;
            /// <summary>
            /// The editor state that TriggerBeginExecute enters. It is PlayingCode, DebuggingCode
            /// or ProfilingCode, depending on the subclass.
            /// </summary>
            protected readonly EditorState m_toState;

            protected ExecuteContext(RCE rce, EditorState toState)
            {
                // A null rce throws before the terminal is cleared or any notification is
                // dismissed.
                m_rce = rce ?? throw new ArgumentNullException(nameof(rce));

                m_terminal = rce.Console.Terminal;
                m_toState = toState;

                m_terminal.ClearView();
                m_rce.ActiveState.DismissNotification();
            }

            public void Dispose()
            {
                Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            { }
        }

        /// <summary>
        /// Context for running a Code object. CreateContext uses the Default build kind and enters
        /// PlayingCode.
        /// </summary>
        protected class ExecuteCodeContext : ExecuteContext
        {
            protected object m_undoHandle;
            /// <summary>
            /// The language taxon id, captured at construction. The state-code subclass sends it as
            /// telemetry on dispose.
            /// </summary>
            protected string m_taxonId;

            public bool IsAsync { get; }

            public Code Code { get; }

            public ContextIdentity ContextIdentity { get; }

            public ContextIdentity ErrorContextIdentity { get; }

            public static ExecuteCodeContext CreateContext(RCE rce, Code code) =>
                new ExecuteCodeContext(
                    rce,
                    code,
                    BuildKind.Default,
                    EditorState.PlayingCode);

            protected ExecuteCodeContext(
                RCE rce,
                Code code,
                BuildKind buildKind,
                EditorState toState)
                : base(rce, toState)
            {
                m_taxonId = code.Language.Id.Taxon.Id;

                // Stage code for restore and execution
                code.Stage();

                // Save code if saveonexecute flag is set
                if (rce.LaunchOptions.SaveonExecute && code.StoredStatus == StorageStatus.Modified)
                {
                    code.Store();
                }

                // The async flag comes from the exec specs in the code text and is false when the
                // text declares none.
                IsAsync = code.Text.GetExecSpecs().GetAsyncOrDefault(def: false);

                Code = code;
                // The identity combines the editor context name with the build kind. For example,
                // the name Editor with BuildKind.Debug gives "Editor (Debug)".
                ContextIdentity = new($"{rce.LaunchOptions.EditorContextName} ({buildKind})");
                // Execution and restore errors are reported under the empty identity, not under
                // ContextIdentity.
                ErrorContextIdentity = ContextIdentity.Empty;
            }

            /// <summary>
            /// Returns true at once unless the code is Unrestored. Otherwise it restores packages
            /// and returns false if restoring throws, after ending the restore and notifying about
            /// the error. The half-second UI timer delays the begin-restore trigger and the
            /// progress reporter, so a restore that finishes within 0.5 s never shows them. When
            /// endRestore is false, the end trigger is left to the caller on success.
            /// </summary>
            public async Task<bool> RestoreCodeAsync(bool endRestore)
            {
                // Restore if the code needs it
                if (Code.RestoredStatus == Code.RestoreStatus.Unrestored)
                {
                    using var tm = new UITimer
                    {
                        Interval = .5
                    };
                    try
                    {
                        var reporter = m_rce.Status.CreateProgressReporter(cancelable: false);
                        // The handler runs once: after the begin trigger and the reporter start,
                        // it stops the timer unless the timer is already disposed.
                        tm.Elapsed += (s, e) =>
                        {
                            TriggerBeginRestore();
                            reporter.Begin();
                            if (tm.IsDisposed)
                            {
                                return;
                            }
                            tm.Stop();
                        };
                        tm.Start();
                        // RestorePackages runs on a thread-pool task, so the UI thread stays free
                        // for the timer tick while it works.
                        await Task.Run(() => Code.RestorePackages(reporter));
                    }
                    catch (Exception restoreEx)
                    {
                        TriggerEndRestoreError(ErrorContextIdentity, restoreEx);
                        return false;
                    }
                    finally
                    {
                        if (endRestore)
                        {
                            TriggerEndRestore();
                        }
                        // Stopping the timer here keeps a pending tick from firing after a fast
                        // restore.
                        tm.Stop();
                    }
                }
                return true;
            }

            /// <summary>
            /// With forceAsync false, RunCodeTask reaches no await, so the whole run finishes
            /// before this returns.
            /// </summary>
            public void RunCode() => RunCodeTask(forceAsync: false);

            public Task RunCodeAsync() => RunCodeTask(forceAsync: true);

            /// <summary>
            /// The run is bracketed by begin and end execute triggers. An ExecuteException ends the
            /// run through TriggerEndExecuteError, which also logs and notifies. Other exception
            /// types are not caught here and end up in the returned task.
            /// </summary>
            protected async Task RunCodeTask(bool forceAsync)
            {
                try
                {
                    TriggerBeginExecute();

                    // The stream kind comes from the active options and falls back to Default.
                    var buildKind = m_rce.ActiveOptions.GetStreamKind(BuildKind.Default);
                    using var outStream = CodeEditorStream.CreateStandardOutput(buildKind, m_rce);
                    using var errStream = CodeEditorStream.CreateStandardError(buildKind, m_rce);

                    // Saving and package restore are off, because the constructor already staged
                    // or stored the code and RestoreCodeAsync handles packages. Streams are not
                    // reset, and the editor streams created above receive output and errors.
                    var context = new RunContext(ContextIdentity)
                    {
                        SaveCode = false,
                        RestorePackages = false,
                        RecordDocumentUndo = m_rce.ActiveOptions.RecordUndoOnExecute,
                        ResetStreamsPolicy = ResetStreamPolicy.None,
                        OutputStream = outStream,
                        ErrorStream = errStream,
                    };
                    UpdateFromProjectServers(context);
                    if (forceAsync)
                    {
                        await Code.RunAsync(context);
                    }
                    else
                    {
                        Code.Run(context);
                    }

                    TriggerEndExecute();
                }
                catch (ExecuteException execEx)
                {
                    TriggerEndExecuteError(ErrorContextIdentity, execEx);
                }
            }

            protected virtual void TriggerBeginRestore() =>
                m_rce.ActiveState.TriggerBeginRestore();

            protected virtual void TriggerEndRestore() =>
                m_rce.ActiveState.TriggerEndRestore();

            protected virtual void TriggerBeginExecute() =>
                m_rce.ActiveState.TriggerBeginExecute(m_toState);

            protected virtual void TriggerEndExecute() =>
                m_rce.ActiveState.TriggerEndExecute();

            /// <summary>
            /// The restore trigger ends before the error notification is raised.
            /// </summary>
            protected void TriggerEndRestoreError(ContextIdentity contextId, Exception restoreEx)
            {
                TriggerEndRestore();
                m_rce.NotifyRestoreError(Code, contextId, restoreEx);
            }

            protected void TriggerEndExecuteError(ContextIdentity contextId, ExecuteException execEx)
            {
                TriggerEndExecute();
                RhinoCode.Logger.Error($"Error executing code | {execEx}");
                m_rce.NotifyExecuteError(Code, contextId, execEx);
            }

            /// <summary>
            /// The active project's server prepares the context only when that project contains
            /// this code. Otherwise the global project servers prepare it by the code's language
            /// spec. The results of the Try calls are ignored, so an unprepared context still runs.
            /// </summary>
            protected void UpdateFromProjectServers(RunContext context)
            {
                var project = m_rce.ActiveState.ActiveProject?.Project;
                if (project is not null && project.ContainsCode(Code))
                {
                    project.Server.TryPrepareContext(project, Code, context);
                }
                else
                {
                    RhinoCode.ProjectServers.TryPrepareContext((LanguageSpec)Code.Language.Id, context);
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    m_undoHandle = null;
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Runs the code of an editor state code. Each trigger override passes that state code, so
        /// restore and execute events are tied to it.
        /// </summary>
        protected class ExecuteStateCodeContext : ExecuteCodeContext
        {
            protected readonly IStateCode m_stateCode;

            public static ExecuteStateCodeContext CreateContext(RCE rce, IStateCode stateCode) =>
                new ExecuteStateCodeContext(
                    rce,
                    stateCode,
                    BuildKind.Default,
                    EditorState.PlayingCode);

            protected ExecuteStateCodeContext(
                RCE rce,
                IStateCode stateCode,
                BuildKind buildKind,
                EditorState toState)
                : base(rce, stateCode.Code, buildKind, toState)
            {
                m_stateCode = stateCode;
            }

            protected override void TriggerBeginRestore() =>
                m_rce.ActiveState.TriggerBeginRestore(m_stateCode);

            protected override void TriggerEndRestore() =>
                m_rce.ActiveState.TriggerEndRestore(m_stateCode);

            protected override void TriggerBeginExecute() =>
                m_rce.ActiveState.TriggerBeginExecute(m_toState, m_stateCode);

            protected override void TriggerEndExecute() =>
                m_rce.ActiveState.TriggerEndExecute(m_stateCode);

            /// <summary>
            /// Sends a "run" event with the taxon id to the first platform that matches the code's
            /// platform spec, which is Any when the spec is absent. Nothing is sent when no
            /// platform matches or the platform has no telemetry. The debug and profile contexts
            /// inherit this, so they also report "run".
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    var platformSpec = m_stateCode.Code.Text.GetExecSpecs().GetPlatformSpecOrDefault(PlatformSpec.Any);
                    if (platformSpec is not null)
                    {
                        var platform = RhinoCode.Platforms.WherePasses(platformSpec).FirstOrDefault();
                        if (platform is not null)
                        {
                            platform.Telemetry?.Send("run", m_taxonId);
                        }
                    }
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Debug build of a state code that enters DebuggingCode. When the constructor throws for
        /// missing debug controls, the base constructors have already cleared the terminal and
        /// staged, and possibly stored, the code.
        /// </summary>
        protected class DebugStateCodeContext : ExecuteStateCodeContext
        {
            public static DebugStateCodeContext CreateContext(RCE rce, IStateCode stateCode) =>
                new DebugStateCodeContext(rce, stateCode);

            DebugStateCodeContext(RCE rce, IStateCode stateCode)
                : base(rce, stateCode, BuildKind.Debug, EditorState.DebuggingCode)
            {
                if (!m_stateCode.Code.HasDebugControls)
                {
                    throw new Exception("Code does not have debug controls");
                }
            }

            public void DebugCode() => DebugCodeTask(forceAsync: false);

            public Task DebugCodeAsync() => DebugCodeTask(forceAsync: true);

            /// <summary>
            /// Unlike RunCodeTask, this fires no begin or end execute trigger. A DebugStopException
            /// from a manual stop is logged as info rather than reported. "Debugging ended" is
            /// logged in every case, even when an uncaught exception escapes.
            /// </summary>
            protected async Task DebugCodeTask(bool forceAsync)
            {
                try
                {
                    // The streams are fixed to the Debug kind instead of being read from the
                    // active options.
                    using var outStream = CodeEditorStream.CreateStandardOutput(BuildKind.Debug, m_rce);
                    using var errStream = CodeEditorStream.CreateStandardError(BuildKind.Debug, m_rce);

                    var context = new DebugContext(ContextIdentity)
                    {
                        SaveCode = false,
                        RestorePackages = false,
                        RecordDocumentUndo = m_rce.ActiveOptions.RecordUndoOnExecute,
                        ResetStreamsPolicy = ResetStreamPolicy.None,
                        OutputStream = outStream,
                        ErrorStream = errStream
                    };
                    UpdateFromProjectServers(context);
                    if (forceAsync)
                    {
                        await m_stateCode.Code.DebugAsync(context);
                    }
                    else
                    {
                        m_stateCode.Code.Debug(context);
                    }
                }
                catch (DebugStopException)
                {
                    RhinoCode.Logger.Info("Debugging stopped manually");
                }
                catch (ExecuteException execEx)
                {
                    RhinoCode.Logger.Error($"Error debugging code | {execEx}");
                    m_rce.NotifyExecuteError(m_stateCode.Code, ErrorContextIdentity, execEx);
                }
                finally
                {
                    RhinoCode.Logger.Info("Debugging ended");
                }
            }
        }

        /// <summary>
        /// Profile build of a state code that enters ProfilingCode. It throws after base
        /// construction when the code has no profiler.
        /// </summary>
        protected class ProfileStateCodeContext : ExecuteStateCodeContext
        {
            public static ProfileStateCodeContext CreateContext(RCE rce, IStateCode stateCode) =>
                new ProfileStateCodeContext(rce, stateCode);

            ProfileStateCodeContext(RCE rce, IStateCode stateCode)
                : base(rce, stateCode, BuildKind.Profile, EditorState.ProfilingCode)
            {
                if (!m_stateCode.Code.HasProfiler)
                {
                    throw new Exception("Code does not have profiler");
                }
            }

            public void ProfileCode() => ProfileCodeTask(forceAsync: false);

            public Task ProfileCodeAsync() => ProfileCodeTask(forceAsync: true);

            /// <summary>
            /// Follows the pattern of DebugCodeTask with the Profile kind and a profile context,
            /// but has no stop case and no ending log. An ExecuteException is logged and notified
            /// under the empty error identity.
            /// </summary>
            protected async Task ProfileCodeTask(bool forceAsync)
            {
                try
                {
                    using var outStream = CodeEditorStream.CreateStandardOutput(BuildKind.Profile, m_rce);
                    using var errStream = CodeEditorStream.CreateStandardError(BuildKind.Profile, m_rce);

                    var context = new ProfileContext(ContextIdentity)
                    {
                        SaveCode = false,
                        RestorePackages = false,
                        RecordDocumentUndo = m_rce.ActiveOptions.RecordUndoOnExecute,
                        ResetStreamsPolicy = ResetStreamPolicy.None,
                        OutputStream = outStream,
                        ErrorStream = errStream
                    };
                    UpdateFromProjectServers(context);
                    if (forceAsync)
                    {
                        await m_stateCode.Code.ProfileAsync(context);
                    }
                    else
                    {
                        m_stateCode.Code.Profile(context);
                    }
                }
                catch (ExecuteException execEx)
                {
                    RhinoCode.Logger.Error($"Error profiling code | {execEx}");
                    m_rce.NotifyExecuteError(m_stateCode.Code, ErrorContextIdentity, execEx);
                }
            }
        }
    }
}
