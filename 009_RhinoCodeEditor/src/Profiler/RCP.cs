/*
 * Hosts a single profiler window that shows one query tray per attached code and runs commands
 * against it. The static Open, Attach, Detach and Focus methods create or reuse the one instance
 * held in s_rcp. Each attached code is wrapped in a StateCode that subscribes to the code's
 * context events and its profiler's events, runs its handling on the UI thread, re-renders its
 * tray and calls back into the window. Commands are created by reflection once, in the static
 * constructor, and their Executed events are routed to the current window. The static State and
 * each refresh re-evaluate every command's enabled state through RefreshState, and closing hides
 * the window instead of destroying it.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Execution.Profiling.Queries;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Forms;
using RhinoCodeEditor.Menus;
using RhinoCodeEditor.Profiler.Commands;
using RhinoCodeEditor.Profiler.Controls;
using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Themes.Menus;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;

namespace RhinoCodeEditor.Profiler
{
    /// <summary>
    /// RCP : Rhino Code Profiler, is a user interface for the Rhino Code Profiler and visualizes the profiling queries.
    /// </summary>
    internal sealed class RCP : BaseForm
    {
        /// <summary>
        /// The code whose tray is shown, or null while the empty tray is shown; it is assigned only
        /// in FocusProfiler and ClearProfilers.
        /// </summary>
        public StateCode ActiveCode { get; private set; } = null;
        /// <summary>
        /// One StateCode per attached code, in attach order; the first entry is the one focused
        /// when the shown tray's code is removed.
        /// </summary>
        readonly List<StateCode> _codes = new List<StateCode>();

        TableLayout _queryButtons = null;

        /// <summary>
        /// Holds either the plain or the async run button; FocusProfiler swaps its content to match
        /// the focused code.
        /// </summary>
        readonly Panel _runContainer = new Panel();
        CommandButton _profilerRunProfileButton = null;
        CommandButton _profilerRunProfileAsyncButton = null;

        CommandButton _addOtherQueryButton = null;

        readonly Separator _separator = new Separator(false);

        CommandButton _addProgramTimeQueryButton = null;
        CommandButton _addCounterQueryButton = null;
        CommandButton _addMemoryQueryButton = null;
        CommandButton _addProgramCoverageQueryButton = null;
        CommandButton _addExceptionQueryButton = null;

        CommandButton _exportResultsButton = null;

        public StatusTray StatusTray { get; } = new StatusTray
        {
            Height = MinTrayHeight,
            DisplayPointerCursor = false,
            TopBorderThickness = 1,
            LeftTraysPadding = 8,
            RightTraysPadding = 8
        };

        /// <summary>
        /// Shows the query count of the active code's profiler; UpdateStatusMessage sets it and
        /// leaves it unchanged when no code with a profiler is active.
        /// </summary>
        readonly ControlTray.TrayCountingLabel _queryCounterLabel = new ControlTray.TrayCountingLabel(
            Rhino.UI.Localization.LocalizeString("Query", 397),
            Rhino.UI.Localization.LocalizeString("Queries", 398)
        )
        {
            ToolTip = "Total Number of Queries"
        };

        /// <summary>
        /// Hosts the active code's tray, or _emptyQueryTray when nothing is focused; RemoveProfiler
        /// compares its content with a tray to learn whether the removed code is the one on screen.
        /// </summary>
        readonly Panel _trayContainer = new Panel();
        readonly QueryTray _emptyQueryTray = QueryTray.Empty;

        RCP(Window owner) : base(owner)
        {
            // The order matters: InitMenus must set Menu before InitLayout ends by calling
            // UpdateTheme, which casts Menu to MainMenu and themes the buttons InitLayout has just
            // created.
            InitStyles();
            InitMenus();
            InitLayout();

            CompactTitleBar = true;

            Resizable = WindowIsResizable;
            SetSize(WindowStartSize, WindowMinimumSize);

            Title = WindowTitle;
            // s_rcp is assigned only after this constructor returns, so the RefreshState run by
            // this setter finds no window and disables every command until a later refresh.
            State = RCPState.Stopped;
        }

        #region API

        public static event RCPProfileRequestedHandler ProfileRequested;
        /// <summary>
        /// Static and shared by the one window; each assignment through State refreshes every
        /// command's enabled state.
        /// </summary>
        static RCPState s_state = RCPState.Stopped;
        public static RCPState State
        {
            get => s_state;
            private set
            {
                s_state = value;
                RefreshState();
            }
        }

        /// <summary>
        /// False before any window exists and while the window is hidden after a close.
        /// </summary>
        public static bool IsOpen => s_rcp?.Visible ?? false;
        /// <summary>
        /// Set by MinimizeOnExecute even when no window exists, and cleared by RecoverFromMinimize.
        /// </summary>
        public static bool IsMinimized { get; private set; } = false;

        /// <summary>
        /// Binds one attached code to its profiler and its tray. It subscribes in the constructor
        /// and removes the same handlers in Dispose, so an entry must be disposed when it leaves
        /// _codes, or the code's and profiler's events still reach it.
        /// </summary>
        public sealed class StateCode : IDisposable
        {
            readonly RCP _rcp;

            public Code Code { get; }
            public IProfiler Profiler { get; }
            public QueryTray Tray { get; }
            public bool IsConnected { get; private set; }

            public StateCode(RCP rcp, Code code)
            {
                _rcp = rcp;
                Code = code;

                // We want to know anytime a code changes its context.
                // We might need to change the profiler user interface just then.
                Code.ContextBegin += OnCodeContextChanged;
                Code.ContextEnd += OnCodeContextChanged;

                // Initialize Graphing
                if (Code.HasProfiler) {

                    // The code is already initialized within the profiler.
                    Profiler = Code.Profiler;

                    // Each StateCode built for a code with a profiler adds one CodeDurationQuery;
                    // the add happens before the CollectionChanged subscription below, so this
                    // instance does not handle that change.
                    Profiler.Queries.Add(new CodeDurationQuery());
                }

                if (Profiler != null)
                {
                    // We need to know when profiles start and stop
                    Profiler.Connected += OnProfilerStarted;
                    // Profiler is set only inside the HasProfiler branch. A code without a profiler
                    // therefore skips these subscriptions.
                    Profiler.Updated += OnProfilerUpdated;
                    Profiler.Resetted += OnProfilerReset;
                    Profiler.Disconnected += OnProfilerStopped;
                    Profiler.Queries.CollectionChanged += OnProfilerQueriesChanged;
                }

                // A tray is created for every code, with or without a profiler.
                Tray = new QueryTray(code);
                Tray.RunFiltersChanged += OnTrayRunFiltersChanged;
                UpdateTheme();
            }

            public void UpdateTheme()
            {
                Tray.UpdateTheme();
            }

            #region Updates

            /// <summary>
            /// The refresh is run through Application.Instance.Invoke, which executes it on the UI
            /// thread, as every profiler handler here does; the code argument and event data are
            /// not used.
            /// </summary>
            void OnCodeContextChanged(Code code, Code.CodeContextEventArgs e)
            {
                Application.Instance.Invoke
                (
                    () => {
                        RCP.RefreshState();
                    }
                );
            }

            /// <summary>
            /// IsConnected becomes true only when the connected id equals this code's Id, and only
            /// then is the tray disabled and the window told that profiling started; the flag is
            /// set before the UI-thread work, so later Updated events already see it.
            /// </summary>
            void OnProfilerStarted(Guid id, IProfiler _)
            {
                IsConnected = id == Code.Id;

                if (IsConnected)
                {
                    Application.Instance.Invoke
                    (
                        () =>
                        {
                            // Disable user interface
                            Tray.Enabled = false;

                            Tray.RenderQueries();
                            _rcp.OnProfilerStarted();
                        }
                    );
                }
            }

            /// <summary>
            /// Updates re-render only while this code is the connected one, whereas Reset and
            /// Disconnected below re-render regardless.
            /// </summary>
            void OnProfilerUpdated(IProfiler _)
            {
                if (IsConnected)
                {
                    Application.Instance.Invoke
                    (
                        () =>
                        {
                            Tray.RenderQueries();
                            RCP.RefreshState();
                        }
                    );
                }
            }

            void OnProfilerReset(IProfiler _)
            {
                Application.Instance.Invoke
                (
                    () =>
                    {
                        Tray.RenderQueries();
                        RCP.RefreshState();
                    }
                );
            }

            /// <summary>
            /// IsConnected is cleared on any Disconnected event, and the tray is rendered and
            /// re-enabled before the window resets its own state.
            /// </summary>
            void OnProfilerStopped(IProfiler _)
            {
                IsConnected = false;

                Application.Instance.Invoke
                (
                    () =>
                    {
                        Tray.RenderQueries();

                        // Enable user interface
                        Tray.Enabled = true;

                        _rcp.OnProfilerStopped();
                    }
                );
            }

            /// <summary>
            /// Tray.UpdateQueries runs first, then the window refreshes command states and the
            /// query count.
            /// </summary>
            void OnProfilerQueriesChanged(object _1, NotifyCollectionChangedEventArgs _2)
            {
                Application.Instance.Invoke
                (
                    () =>
                    {
                        Tray.UpdateQueries();
                        _rcp.OnProfilerQueriesChanged();
                    }
                );
            }

            /// <summary>
            /// Runs directly, without Invoke, on whichever thread raises the tray event.
            /// </summary>
            void OnTrayRunFiltersChanged(object sender, EventArgs e)
            {
                RCP.RefreshState();
            }

            /// <summary>
            /// Removes every handler added in the constructor, behind the same Profiler null check,
            /// then disposes the tray.
            /// </summary>
            public void Dispose()
            {
                IsConnected = false;

                Code.ContextBegin -= OnCodeContextChanged;
                Code.ContextEnd -= OnCodeContextChanged;

                if (Profiler != null)
                {
                    Profiler.Connected -= OnProfilerStarted;
                    Profiler.Updated -= OnProfilerUpdated;
                    Profiler.Resetted -= OnProfilerReset;
                    Profiler.Disconnected -= OnProfilerStopped;
                    Profiler.Queries.CollectionChanged -= OnProfilerQueriesChanged;
                }

                Tray.RunFiltersChanged -= OnTrayRunFiltersChanged;

                Tray.Dispose();
            }

            #endregion
        }

        /// <summary>
        /// Returns the first entry whose code has the given id, or null.
        /// </summary>
        StateCode FindStateCode(Guid id) => _codes.FirstOrDefault(s => s.Code.Id.Equals(id));

        /// <summary>
        /// No check is made for an existing entry with this id, and FindStateCode returns the first
        /// match; FocusProfiler then shows the new tray unless that code is already active.
        /// </summary>
        public void AddProfiler(Code code)
        {
            _codes.Add(new StateCode(this, code));
            FocusProfiler(code.Id);
        }

        /// <summary>
        /// The entry leaves _codes before the next tray is chosen, so FocusProfiler cannot pick it
        /// again. Example: with A and B attached and A shown, removing A focuses B; removing B
        /// afterwards focuses Guid.Empty and shows the empty tray. The entry is disposed last,
        /// after its tray has left the container.
        /// </summary>
        public void RemoveProfiler(Code code)
        {
            StateCode state = FindStateCode(code.Id);
            if (state != null) {

                _codes.Remove(state);
                if (_trayContainer.Content == state.Tray) {

                    // The active tray needs to be refreshed
                    if (_codes.Any())
                        FocusProfiler(_codes.First().Code.Id);

                    else
                        FocusProfiler(Guid.Empty);
                }

                else {

                    // All trays need to be updated
                    RefreshState();
                }

                state.Dispose();
            }
        }

        /// <summary>
        /// Returns at once when the id is already active, skipping the refreshes. Guid.Empty shows
        /// the empty tray; an unknown id leaves ActiveCode and the shown tray as they are but still
        /// refreshes commands and the count.
        /// </summary>
        public void FocusProfiler(Guid id)
        {
            if (ActiveCode != null && ActiveCode.Code.Id == id)
                return;

            if (id == Guid.Empty) {
                ActiveCode = null;
                _trayContainer.Content = _emptyQueryTray;
            }
            else {

                // Find the state code.
                var state = FindStateCode(id);
                if (state != null){

                    ActiveCode = state;
                    ActiveCode.Tray.RenderQueries();
                    _trayContainer.Content = ActiveCode.Tray;

                    // The async run button is shown only when IsAsyncOrDefault on the focused
                    // code's CheckAsync result returns true; any other result shows the plain
                    // button.
                    if (ActiveCode?.Code?.CheckAsync().IsAsyncOrDefault() == true)
                        _runContainer.Content = _profilerRunProfileAsyncButton;
                    else
                        _runContainer.Content = _profilerRunProfileButton;
                }
            }

            // Runs in all three cases, so command states follow the new ActiveCode.
            RefreshState();
            UpdateStatusMessage();
        }

        public void ClearProfilers()
        {
            // Entries are disposed here and then removed from _codes, so no disposed tray is
            // themed or found again.
            foreach (var code in _codes)
                code.Dispose();
            _codes.Clear();

            ActiveCode = null;
            _trayContainer.Content = _emptyQueryTray;

            // ActiveCode is null here, so the query count label keeps its last value.
            UpdateStatusMessage();
            RefreshState();
        }

        /// <summary>
        /// Raises the static ProfileRequested event with the active code; nothing is raised when no
        /// code is active.
        /// </summary>
        public void OnProfileRequested()
        {
            // Notify listeners.
            if (ActiveCode != null)
                ProfileRequested?.Invoke(ActiveCode.Code);
        }

        /// <summary>
        /// Called by the connected entry; a hidden window is made topmost and shown, and
        /// OnProfilerStopped clears Topmost again.
        /// </summary>
        void OnProfilerStarted()
        {
            // We need to show the window
            if (!Visible) {
                Topmost = true;
                Show();
            }

            State = RCPState.Started;
            StatusTray.ShowColor(StatusTray.ProfileTrayColor);
        }

        /// <summary>
        /// Setting State re-runs RefreshState, so every command re-evaluates its state against the
        /// stopped window.
        /// </summary>
        void OnProfilerStopped()
        {
            Topmost = false;
            State = RCPState.Stopped;
            StatusTray.ClearColor();
            UpdateStatusMessage();
        }

        void OnProfilerQueriesChanged()
        {
            RefreshState();
            UpdateStatusMessage();
        }

        /// <summary>
        /// Cancelling keeps the single instance in s_rcp alive, so Open later shows it again
        /// instead of building a new one; Owner is cleared while it is hidden.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Hide the window instead of closing it
            e.Cancel = true;
            Owner = null;
            Visible = false;
        }

        /// <summary>
        /// ClearProfilers disposes every entry, which removes their handlers from codes and
        /// profilers before the form itself is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ClearProfilers();

            base.Dispose(disposing);
        }

        #endregion

        #region User Interface

        /// <summary>
        /// Buttons are created from the shared command instances in s_commands, so a button and its
        /// menu item are driven by the same command object and its enabled state.
        /// </summary>
        void InitLayout()
        {
            StatusTray.RightTray.AddToTray(_queryCounterLabel, false);

            _profilerRunProfileButton       = Find<RunProfileCommand>().CreateButton();
            _profilerRunProfileAsyncButton  = Find<RunProfileAsyncCommand>().CreateButton();
            // Starts with the plain run button; FocusProfiler switches it per focused code.
            _runContainer.Content = _profilerRunProfileButton;

            _addOtherQueryButton            = Find<AddOtherQueriesCommand>().CreateButton();

            _addProgramTimeQueryButton      = Find<AddProgramTimeQueryCommand>().CreateButton();
            _addCounterQueryButton          = Find<AddCounterQueryCommand>().CreateButton();
            _addMemoryQueryButton           = Find<AddMemoryQueryCommand>().CreateButton();

            _addProgramCoverageQueryButton  = Find<AddProgramCoverageQueryCommand>().CreateButton();
            _addExceptionQueryButton        = Find<AddExceptionQueryCommand>().CreateButton();

            _exportResultsButton            = Find<ExportResultsCommand>().CreateButton();

            _queryButtons = new TableLayout
            {
                Height = MinDashboardHeight,
                Spacing = new Size(RCEStyle.LayoutSpacing, RCEStyle.LayoutSpacing),
                Padding = new Padding(RCEStyle.LayoutPadding, 0, RCEStyle.LayoutPadding, 0),
                Rows = {
                    new TableRow {
                        Cells = {
                            _runContainer,

                            _separator,

                            _addProgramTimeQueryButton,
                            _addCounterQueryButton,
                            _addMemoryQueryButton,
                            _addProgramCoverageQueryButton,
                            _addExceptionQueryButton,

                            _addOtherQueryButton,

                            null,   // <<-- ScaleWidth

                            _exportResultsButton
                        }
                    }
                }
            };

            // Always use ScaleHeight = true to make the separator larger...Because of the TrayHost
            Content = new TableLayout
            {
                Rows = {
                    _queryButtons,
                    new TableRow {
                        ScaleHeight = true,
                        Cells = {
                            _trayContainer,
                        }
                    },
                    StatusTray
                }
            };

            // UpdateTheme runs last because it touches every control created above.
            _trayContainer.Content = _emptyQueryTray;
            UpdateTheme();
        }

        /// <summary>
        /// Only sets the count when the active code has a profiler.
        /// </summary>
        void UpdateStatusMessage()
        {
            // Update Query Count
            var profiler = ActiveCode?.Profiler;
            if (profiler != null)
                _queryCounterLabel.SetCount(profiler.Queries.Count);
        }

        /// <summary>
        /// Menu items come from the same command instances as the dashboard buttons; the run
        /// navigation, merge, reset and clear commands appear only in the menu.
        /// </summary>
        void InitMenus()
        {
            var menu = new MainMenu {
                IncludeSystemItems = (MenuBarSystemItems)4
            };

            var profileMenu = new CommandMenu
            {
                Text = "&Profile",
                Items =
                {
                    Find<RunProfileCommand>().CreateMenuItem(),

                    new SeparatorMenuItem(),

                    Find<AddProgramTimeQueryCommand>().CreateMenuItem(),
                    Find<AddCounterQueryCommand>().CreateMenuItem(),
                    Find<AddMemoryQueryCommand>().CreateMenuItem(),
                    Find<AddProgramCoverageQueryCommand>().CreateMenuItem(),
                    Find<AddExceptionQueryCommand>().CreateMenuItem(),

                    new SeparatorMenuItem(),

                    Find<AddOtherQueriesCommand>().CreateMenuItem(),

                    new SeparatorMenuItem(),

                    Find<ShowPreviousRunsCommand>().CreateMenuItem(),
                    Find<ShowNextRunsCommand>().CreateMenuItem(),
                    Find<ToggleMergeRunsCommand>().CreateMenuItem(),

                    new SeparatorMenuItem(),

                    Find<ExportResultsCommand>().CreateMenuItem(),

                    new SeparatorMenuItem(),

                    Find<ResetQueriesCommand>().CreateMenuItem(),
                    Find<ClearQueriesCommand>().CreateMenuItem()
                }
            };

            var windowMenu = new CommandMenu
            {
                Text = "&Window",
                Items =
                {
                    Find<EditThemeCommand>().CreateMenuItem(),

                    new SeparatorMenuItem(),

                    Find<CloseProfilerWindowCommand>().CreateMenuItem()
                }
            };

            menu.Items.Add(profileMenu);
            menu.Items.Add(windowMenu);

            Menu = menu;
        }

        #endregion

        #region Setup

        /// <summary>
        /// Holds one instance per command type, filled once by the static constructor; every Find
        /// method searches it in creation order.
        /// </summary>
        readonly static List<ProfilerCommand> s_commands = new List<ProfilerCommand>();
        /// <summary>
        /// A deferred query over this assembly's types that keeps concrete ProfilerCommand types
        /// carrying CommandIdAttribute on the type itself, since inherit is false; the static
        /// constructor enumerates it.
        /// </summary>
        readonly static IEnumerable<Type> s_commandTypes =
            typeof(RCP).Assembly.GetTypes()
                .Where(t => !t.IsAbstract)
                .Where(t => typeof(ProfilerCommand).IsAssignableFrom(t))
                .Where(t => t.GetCustomAttributes(typeof(CommandIdAttribute), false).Any());

        /// <summary>
        /// Runs before RCP is first used. Each command's Executed event goes to OnCommandExecuted,
        /// so a command always runs against the window s_rcp holds at that moment, and theme
        /// changes are forwarded to ChangeTheme.
        /// </summary>
        static RCP()
        {
            // Create Commands
            foreach (var type in s_commandTypes) {

                // ILMerge has issues with DynamicProxy: https://github.com/dotnet/arcade/issues/1443
                // It inserts a RealProxy shim with dummy methods that cause 
                // RuntimeMethodHandle::GetMethodInstantiation to fail. So don't generate commands for test classes.

                // Skip?!
                if (type.Name.StartsWith("Test"))
                    continue;

                // Create the command
                var instance = (ProfilerCommand)Activator.CreateInstance(type);
                s_commands.Add(instance);
            }

            s_commands.ForEach(c => c.Executed += OnCommandExecuted);
            ThemeRegistry.ActiveThemeChanged += () => ChangeTheme();
        }

        /// <summary>
        /// Returns a new profiler on each call; nothing here keeps a reference to it.
        /// </summary>
        public static IProfiler CreateProfiler()
        {
            return new Rhino.Runtime.Code.Execution.Profiling.Profiler();
        }

        #endregion

        #region Window Commands

        /// <summary>
        /// The first call builds and shows the window with this owner; later calls re-own, show and
        /// raise that same window.
        /// </summary>
        public static void Open(Window owner)
        {
            if (s_rcp == null) {
                s_rcp = new RCP(owner);
                s_rcp.Show();
            }
            else {
                s_rcp.Owner = owner;
                s_rcp.Show();
                s_rcp.BringToFront();
            }
        }

        /// <summary>
        /// Creates the window hidden and without an owner when needed, so codes can be attached
        /// before Open; OnProfilerStarted shows it once a profile connects.
        /// </summary>
        public static void Attach(Code code)
        {
            if (code == null)
                throw new ArgumentNullException(nameof(code));

            if (s_rcp == null)
                s_rcp = new RCP(null);

            // Populate Tray
            s_rcp.AddProfiler(code);
        }

        /// <summary>
        /// Does nothing when no window was ever created, since there are then no entries to remove.
        /// </summary>
        public static void Detach(Code code)
        {
            if (s_rcp == null)
                return;

            s_rcp.RemoveProfiler(code);
        }

        /// <summary>
        /// Only acts on a visible window; a hidden one keeps its current focus.
        /// </summary>
        public static void Focus(Window owner, Guid id)
        {
            if (s_rcp == null || !s_rcp.Visible)
                return;
            
            if (s_rcp.Owner != owner)
                s_rcp.Owner = owner;

            s_rcp.FocusProfiler(id);
        }

        /// <summary>
        /// IsMinimized is set even when no window exists, so RecoverFromMinimize still clears it.
        /// </summary>
        public static void MinimizeOnExecute()
        {
            // We could just close the profiler on execute.
            // But for now we want to keep it open in case a user wants
            // to do multiple profilings in a row.

            // We have to minimize the Editor Form AND the Profiler Form
            // as the Profiler Form otherwise might block user interactions.
            s_rcp?.Minimize();
            IsMinimized = true;
        }

        /// <summary>
        /// The flag is cleared either way; the window is brought forward only once it has loaded.
        /// </summary>
        public static void RecoverFromMinimize()
        {
            if (IsMinimized) {
                IsMinimized = false;

                // Now if loaded we want to bring the profiler window to front.
                if (s_rcp?.Loaded == true)
                    s_rcp?.BringToFront();
            }
        }

        #endregion

        #region Statics

        public static string WindowTitle { get; set; } = "Rhino Code Profiler";

        public static int   MinDashboardHeight { get; } = 38;   // Stop/Start, Run Button, Add Buttons, ...
        public static int   MinHeaderHeight    { get; } = 30;
        public static int   MinTrayHeight      { get; } = 25;   // Profile Color, Query Tally, ... 
        public static int   MinItemHeight      { get; } = 25;   // Query Item Height

        /// <summary>
        /// Start and minimum heights are both 650, so only the width starts above its minimum, 800
        /// against 600.
        /// </summary>
        public static Size  WindowStartSize { get; set; } = new Size(800, 650);
        public static Size  WindowMinimumSize { get; set; } = new Size(600, 650);

        public static int   LayoutPadding { get; } = 10;
        public static int   LayoutSpacing { get; } = 5;
        public static bool  WindowIsResizable { get; set; } = true;
        #endregion

        /// <summary>
        /// The single window instance; set by Open or Attach and never set back to null here, since
        /// closing only hides it.
        /// </summary>
        static RCP s_rcp = null;

        /// <summary>
        /// Writes a leading blank line, then one line per result from its ToString, as a single
        /// Debug log entry.
        /// </summary>
        public static void DumpResults(IQueryResult results)
        {
            var builder = new StringBuilder();

            builder.AppendLine();

            foreach (var result in results)
                builder.AppendLine(result.ToString());
            RhinoCode.Logger.Debug(builder.ToString());
        }

        #region Commands

        /// <summary>
        /// Commands raised while no window exists are ignored; sender is a ProfilerCommand because
        /// only those instances are subscribed in the static constructor.
        /// </summary>
        static void OnCommandExecuted(object sender, EventArgs _)
        {
            if (s_rcp == null)
                return;

            // Execute the command.
            (sender as ProfilerCommand).ExecuteWith(s_rcp);
        }

        /// <summary>
        /// Filters by runtime type, so asking for a base type also returns its derived commands.
        /// </summary>
        public static IEnumerable<ProfilerCommand> FindAll<TCommand>() where TCommand : ProfilerCommand
            => s_commands.OfType<TCommand>();

        /// <summary>
        /// Returns the first match in creation order, or null when no such command was created.
        /// </summary>
        public static TCommand Find<TCommand>()
            where TCommand : ProfilerCommand
        {
            return FindAll<TCommand>().FirstOrDefault() as TCommand;
        }

        /// <summary>
        /// Compares ID by exact string equality and returns null when no command has it.
        /// </summary>
        public static ProfilerCommand Find(string commandId)
            => FindAll<ProfilerCommand>().FirstOrDefault(c => c.ID == commandId);
        

        /// <summary>
        /// Does nothing when no command of that type was created.
        /// </summary>
        public static void Execute<TCommand>()
            where TCommand : ProfilerCommand
        {
            var command = Find<TCommand>();
            command?.Execute();
        }

        /// <summary>
        /// Without a window every command is disabled; otherwise each command sets its own state
        /// from the window through UpdateState.
        /// </summary>
        static void RefreshState()
        {
            if (s_rcp == null) {
                // Set them all to disabled
                foreach (var command in s_commands)
                    command.Enabled = false;
            }
            else {
                foreach (var command in s_commands)
                    command.UpdateState(s_rcp);
            }
        }

        #endregion

        #region Theming

        void InitStyles()
        {
            Style = "rhinocode.profiler";
        }

        /// <summary>
        /// Called from the ActiveThemeChanged subscription and ignored until a window exists.
        /// </summary>
        public static void ChangeTheme()
        {
            if (s_rcp == null) return;
            s_rcp.UpdateTheme();
        }

        /// <summary>
        /// base.UpdateTheme runs first; then trays, buttons, status tray and menu are themed, with
        /// the active theme's field color as the dashboard background.
        /// </summary>
        public override void UpdateTheme()
        {
            base.UpdateTheme();

            var theme = ThemeRegistry.ActiveTheme;

            // Styles
            _emptyQueryTray.UpdateTheme();

            // Query State Tray
            foreach (var code in _codes)
                code.Tray.UpdateTheme();

            _queryButtons.BackgroundColor   = theme.FieldColor;

            _profilerRunProfileButton.UpdateTheme();
            _profilerRunProfileAsyncButton.UpdateTheme();
            _addOtherQueryButton.UpdateTheme();
            _separator.UpdateTheme();
            _addProgramTimeQueryButton.UpdateTheme();
            _addCounterQueryButton.UpdateTheme();
            _addMemoryQueryButton.UpdateTheme();
            _addProgramCoverageQueryButton.UpdateTheme();
            _addExceptionQueryButton.UpdateTheme();
            _exportResultsButton.UpdateTheme();

            foreach (var button in _codes)
                button.UpdateTheme();

            StatusTray.UpdateTheme();
            (Menu as MainMenu).UpdateTheme();
        }

        #endregion
    }
}
