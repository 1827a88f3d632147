/*
 * Wraps one editor window (RCE) for hosts. The constructor turns the host's options into launch
 * options, sets the browser and console visibility, and re-raises the window's events as this
 * object's own. Most members read or call into the window's active state, options, commands,
 * browser or console. Host commands are wrapped in the nested Bound class, so the editor's command
 * registry can refresh and run them. Dispose marks the editor inactive and closes its window for
 * good.
 */
using Eto.Drawing;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodeEditor
{
    /// <summary>
    /// The script editor as hosts open it: one editor window, the libraries its browser shows, the
    /// commands a host binds in place of the editor's own, and the codes it edits.
    /// </summary>
    public sealed class CodeEditor : IDisposable
    {
        private readonly RCE m_rce;
        private ILibrary m_explorer;
        private ILibrary m_templates;
        private ILibrary m_examples;

        public CodeEditor(CodeEditorOptions options)
            : this(null, options)
        {
        }

        /// <summary>
        /// The one-argument constructor passes a null window here.
        /// </summary>
        public CodeEditor(Window window, CodeEditorOptions options)
        {
            m_rce = new RCE(new CodeEditorLaunchOptions(options), window);
            m_rce.ActiveOptions.ShowBrowser = options.ShowBrowser;
            // The console shows when either flag is set: ShowConsole false with ShowTerminal true
            // still shows it.
            m_rce.ActiveOptions.ShowConsole = options.ShowConsole || options.ShowTerminal;

            // Each handler re-raises with this wrapper as sender, so host subscribers never see
            // the inner window. Stowed follows the window's HideOnClosed event.
            m_rce.LocationChanged += (s, e) => Moved?.Invoke(this, e);
            m_rce.SizeChanged += (s, e) => Resized?.Invoke(this, e);
            m_rce.GotFocus += (s, e) => GotFocus?.Invoke(this, e);
            m_rce.LostFocus += (s, e) => LostFocus?.Invoke(this, e);
            m_rce.HideOnClosed += (s, e) => Stowed?.Invoke(this, e);
        }

        public event EventHandler Moved;
        public event EventHandler Resized;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;
        public event EventHandler Stowed;

        public static Theme ActiveTheme
        {
            get => ThemeRegistry.ActiveTheme;
            set => ThemeRegistry.ActiveTheme = value;
        }

        /// <summary>
        /// The search paths the runtime's languages read from their configs.
        /// </summary>
        public static class Configs
        {
            public static IEnumerable<RuntimeConfigs.SearchPath> GetSearchPaths(LanguageSpec spec) =>
                RuntimeConfigs.GetSearchPaths(spec);

            public static IEnumerable<RuntimeConfigs.SearchPath> GetSearchPaths(LanguageSpec spec, string rootPath) =>
                RuntimeConfigs.GetSearchPaths(spec, rootPath);

            public static void SetSearchPaths(LanguageSpec spec, IEnumerable<string> paths) =>
                RuntimeConfigs.SetSearchPaths(spec, paths);

            /// <summary>
            /// Whether languages run in the host's culture; unset, they run in the platform's default.
            /// </summary>
            public static bool? UseHostCulture { get; set; }

            /// <summary>
            /// An unset UseHostCulture counts as false.
            /// </summary>
            public static bool GetUseHostCultureOrDefault() => UseHostCulture ?? false;
        }

        internal CodeEditorLaunchOptions LaunchOptions => m_rce.LaunchOptions;

        internal IState ActiveState => m_rce.ActiveState;

        internal IOptions ActiveOptions => m_rce.ActiveOptions;

        public string Title
        {
            get => m_rce.Title;
            set => m_rce.Title = value;
        }

        public ILibrary ExplorerLibrary
        {
            get => m_explorer;
            // The field is stored first, so the getter returns the new library at once, while the
            // tray's ExploreAsync runs on without being awaited.
            set { m_explorer = value; _ = m_rce.Browser.Explorer.ExploreAsync(value); }
        }

        public ILibrary TemplatesLibrary
        {
            get => m_templates;
            set { m_templates = value; _ = m_rce.Browser.Templates.ExploreAsync(value); }
        }

        public ILibrary ExamplesLibrary
        {
            get => m_examples;
            set { m_examples = value; _ = m_rce.Browser.Examples.ExploreAsync(value); }
        }

        public Rectangle Bounds => m_rce.Bounds;

        public Screen Screen => m_rce.Screen;

        public bool IsVisible => m_rce.Visible;

        /// <summary>
        /// Starts true; only Dispose sets it false, and nothing sets it back.
        /// </summary>
        public bool IsActive { get; private set; } = true;

        /// <summary>
        /// Restoring a code counts as executing, along with playing, playing forever, debugging and
        /// profiling; every other editor state gives false.
        /// </summary>
        public bool IsExecuting => m_rce.ActiveState.CurrentState switch
        {
            EditorState.RestoringCode or
            EditorState.PlayingCode or
            EditorState.PlayingForeverCode or
            EditorState.DebuggingCode or
            EditorState.ProfilingCode => true,
            _ => false,
        };

        /// <summary>
        /// Null when the state has no active code.
        /// </summary>
        public Code ActiveCode => m_rce.ActiveState.ActiveCode?.Code;

        /// <summary>
        /// ToArray takes a snapshot, so codes added or removed later do not change a sequence
        /// already returned.
        /// </summary>
        public IEnumerable<Code> Codes => m_rce.ActiveState.Codes.Select(c => c.Code).ToArray();

        public void Show() => m_rce.Show();

        public void Hide() => m_rce.Hide();

        public void Focus() => m_rce.Focus();

        /// <summary>
        /// Opens the browser on the templates tray.
        /// </summary>
        public void ShowTemplates()
        {
            m_rce.ActiveOptions.ShowBrowser = true;
            m_rce.ActiveState.ActiveBrowser = BrowsersTray.Templates;
        }

        public void AddCode(Code code, bool select, bool showCurrent)
        {
            // AddAfterActive is the inverse of showCurrent: showCurrent true gives false, and
            // showCurrent false gives true.
            m_rce.ActiveState.AddCode(code, new AddOptions { AddAfterActive = !showCurrent });
        }

        public void RemoveCode(Code code) => m_rce.ActiveState.RemoveCode(code.Id);

        public void ClosePreview() => m_rce.ActiveState.ClosePreview();

        /// <summary>
        /// A host's editing session: BeginEdit shows the editor with the codes and commands the host
        /// set up; EndEdit closes it, and the editor is no longer active.
        /// </summary>
        public void BeginEdit() => m_rce.Show();

        /// <summary>
        /// Ending an edit disposes this editor, so its window closes and IsActive turns false; a
        /// later BeginEdit calls Show on that same window.
        /// </summary>
        public void EndEdit() => Dispose();

        public EditorOptions GetEditingOptions(LanguageSpec spec) => m_rce.ActiveOptions.GetEditorOptions(spec);

        public bool TryGetSelectedTemplateCode<T>(out T template) where T : class =>
            m_rce.Browser.Templates.TryGetSelectedCode(out template);

        public void BindCommand(CodeEditorCommand command) => BindCommand(command.Id, command);

        public void BindCommand(string commandId, CodeEditorCommand command) =>
            m_rce.ActiveCommands.BindCommand(commandId, Bind(command));

        /// <summary>
        /// The wrapper is cached on the command's Bound property, so binding again, CreateMenuItem
        /// and CreateButton all reuse one object. A command stays tied to the editor it was first
        /// bound through.
        /// </summary>
        internal BoundCommand Bind(CodeEditorCommand command) => command.Bound ??= new Bound(this, command);

        public void UnbindCommand(string commandId) => m_rce.ActiveCommands.UnbindCommand(commandId);

        /// <summary>
        /// Each pick makes fresh wrappers instead of the cached ones from Bind.
        /// </summary>
        public Task PromptPickCommandAsync(IEnumerable<CodeEditorCommand> commands) =>
            m_rce.PromptPickDynamicCommandAsync(commands.Select(c => new Bound(this, c)));

        public DialogResult PromptQuestion(string message, MessageBoxType type = MessageBoxType.Question, bool defaultYes = false, bool showCancel = false) =>
            m_rce.PromptQuestion(message, type, defaultYes, showCancel);

        public void NotifyInfo(string message) => m_rce.NotifyInfo(message);

        public void NotifyWarning(string message) => m_rce.NotifyWarning(message);

        public void ShowWarning(string message) => m_rce.ShowWarning(message);

        public void NotifyExecuteError(Code code, Exception exception)
        {
            // Only an ExecuteException reaches the execute-error path, with an empty context
            // identity; any other exception is reported by its message alone.
            if (exception is ExecuteException execEx)
                m_rce.NotifyExecuteError(code, ContextIdentity.Empty, execEx);
            else
                m_rce.NotifyError(exception.Message);
        }

        public void NotifyCompileError(Code code, ContextIdentity contextId, CompileException exception) =>
            m_rce.NotifyCompileError(code, contextId, exception);

        public void NotifyExecuteError(Code code, ContextIdentity contextId, ExecuteException exception) =>
            m_rce.NotifyExecuteError(code, contextId, exception);

        public void ClearTerminal() => m_rce.Console.ResetTerminal();

        /// <summary>
        /// The host's menu and dashboard controls shown in this editor.
        /// </summary>
        public CodeEditorDashboard Dashboard
        {
            // The as cast gives null when the control board was set to an IControlBoard that is
            // not a CodeEditorDashboard.
            get => m_rce.ActiveStyle.ControlBoard as CodeEditorDashboard;
            set => m_rce.ActiveStyle.ControlBoard = value;
        }

        public Stream CreateOutputStream(BuildKind buildKind) => CodeEditorStream.CreateStandardOutput(buildKind, m_rce);

        public Stream CreateErrorStream(BuildKind buildKind) => CodeEditorStream.CreateStandardError(buildKind, m_rce);

        /// <summary>
        /// Shows the status queries of the languages under the spec; with autoRespond, only when
        /// there is something to show.
        /// </summary>
        public static void PromptLanguageStatusWaits(Window parent, LanguageSpec spec, bool autoRespond) =>
            Dialogs.LanguageStatusReporter.PromptQueries(parent, spec, autoRespond: autoRespond);

        public void OpenDebugger() => Debugger.RCD.Open(m_rce);

        public void OpenProfiler() => Profiler.RCP.Open(m_rce);

        public static void OpenFileBrowser(string path) => RCE.OpenFileBrowser(path);

        public void Dispose()
        {
            // IsActive is cleared before the window closes, so the flag reads false from the start
            // of the close.
            IsActive = false;
            // Closing (not hidden) shuts the editor window down.
            m_rce.HideOnClose = false;
            m_rce.Close();
        }

        /// <summary>
        /// A host's command in the editor's command registry.
        /// </summary>
        private sealed class Bound : BoundCommand
        {
            private readonly CodeEditor _editor;
            private readonly CodeEditorCommand _command;

            /// <summary>
            /// Title, description, icon and flags are copied once here; later changes on the host
            /// command reach this wrapper only through UpdateState and UpdateOptions.
            /// </summary>
            public Bound(CodeEditor editor, CodeEditorCommand command)
            {
                _editor = editor;
                _command = command;
                ID = command.Id;
                Title = command.Title;
                Description = command.Description;
                IconId = command.IconId;
                Enabled = command.Enabled;
                Highlighted = command.Highlighted;
            }

            public override StateScope StateScope { get; protected set; } = StateScope.Any;

            public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.Any;

            /// <summary>
            /// The host command is told first, then its Enabled and Highlighted are copied back.
            /// CodeEditorDisabledCommand, for example, resets Enabled to false in OnStateChanged,
            /// and the wrapper picks that up here.
            /// </summary>
            public override void UpdateState(RCE rce)
            {
                _command.OnStateChanged(_editor);
                Enabled = _command.Enabled;
                Highlighted = _command.Highlighted;
            }

            /// <summary>
            /// Same order as UpdateState: the host command updates, then its flags are copied into
            /// the registry's copy.
            /// </summary>
            public override void UpdateOptions(RCE rce)
            {
                _command.OnOptionsChanged(_editor);
                Enabled = _command.Enabled;
                Highlighted = _command.Highlighted;
            }

            /// <summary>
            /// The host command receives only the arguments; it reaches the editor through the
            /// CodeEditor it was built with, not the rce passed here.
            /// </summary>
            public override Task ExecuteWithArgs(RCE rce, CommandArgs args) => _command.OnExecute(args);
        }
    }
}
