using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Commands;
using RhinoCodeEditor.Debugger.Controls;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Forms;
using RhinoCodeEditor.Menus;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Debugger;

/// <summary>
/// Rhino Code Debugger.
/// </summary>
internal sealed class RCD : BaseForm
{
    #region Sub Classes

    public sealed class StateCode : IDisposable
    {

        #region Fields

        private readonly RCD _rcd;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the code.
        /// </summary>
        public Code Code { get; }

        /// <summary>
        /// Gets the controls.
        /// </summary>
        public IDebugControls Controls { get; }

        /// <summary>
        /// Get/Set a value if the code is connected.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Gets the debugger tray of the code.
        /// </summary>
        public DebuggerTray Tray { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:StateCode"/> object.
        /// </summary>
        public StateCode(RCD rcd, Code code)
        {
            // Initialize
            _rcd = rcd;
            Code = code;
            Code.ContextBegin += OnCodeContextChanged;
            Code.ContextEnd += OnCodeContextChanged;

            // Check if there exist controls already present.
            if (Code.HasDebugControls)
                Controls = Code.DebugControls;
            else
            {
                // New controls are stored on the code so later StateCodes for the same code reuse
                // them instead of creating a second set.
                Controls = CreateControls();
                Code.DebugControls = Controls;
            }
            Controls.Connected += OnDebugConnected;
            Controls.Paused += OnDebugPaused;
            Controls.Continued += OnDebugUpdated;
            Controls.SteppedOver += OnDebugUpdated;
            Controls.SteppedIn += OnDebugUpdated;
            Controls.SteppedOut += OnDebugUpdated;
            Controls.Disconnected += OnDebugStopped;
            Controls.Stopped += OnDebugStopped;
            Controls.Resetted += OnDebugReset;
            Controls.Breakpoints.Changed += OnBreakpointsChanged;
            Controls.Expressions.Changed += OnExpressionsChanged;

            // Create tray.
            Tray = new DebuggerTray(code);
            Tray.VariablesWatch.View.ExpressionsChanged += OnVariablesWatchViewExpressionsChanged;
            Tray.CallStack.View.StackFrameSelectionChanged += OnStackFrameSelectionChanged;
            Tray.Breakpoints.View.BreakpointSelectionChanged += OnBreakpointsSelectionChanged;

            // Initialize style.
            UpdateTheme();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Add a new watch expression.
        /// </summary>
        public void AddWatchExpression()
        {
            Tray.VariablesWatch.View.AddWatchExpression();
        }

        /// <summary>
        /// Method to invoke these controls to be stopped.
        /// </summary>
        public void Stop()
        {
            // Cleared before notifying the window, whose stop handler only finishes once no
            // StateCode is connected.
            IsConnected = false;

            Tray.OnDebugStopped();
            _rcd.OnDebugStopped();
        }

        /// <summary>
        /// Set the theme of this tray.
        /// </summary>
        public void UpdateTheme()
        {
            // Update components
            Tray.UpdateTheme();
        }

        /// <summary>
        /// Handler for the OnCodeContextChanged event.
        /// </summary>
        private void OnCodeContextChanged(Code code, Code.CodeContextEventArgs e)
        {
            // Context events may arrive off the UI thread, so every UI update from code or
            // controls events is marshalled through Application.Invoke.
            Application.Instance.Invoke(RefreshState);
        }

        /// <summary>
        /// Handler for the OnDebugConnected event.
        /// </summary>
        private void OnDebugConnected(Guid id, IDebugControls _)
        {
            // Controls may be shared by several codes, so the Connected event reaches every
            // StateCode holding them; only the one whose Code.Id matches the id becomes connected,
            // and all others are marked disconnected.
            IsConnected = id == Code.Id;
            if (IsConnected)
                Application.Instance.Invoke(() =>
                {
                    Tray.OnDebugConnected();
                    _rcd.OnDebugConnected();
                });
        }

        /// <summary>
        /// Handler for the OnDebugUpdated event.
        /// </summary>
        private void OnDebugUpdated(IDebugControls _)
        {
            // Step and continue events are ignored unless this code owns the current connection,
            // so a shared controls object does not refresh trays of codes that are not being
            // debugged.
            if (IsConnected)
                Application.Instance.Invoke(() =>
                {
                    Tray.OnDebugUpdated();
                    _rcd.OnDebugUpdated();
                });
        }

        /// <summary>
        /// Handler for the OnDebugPaused event.
        /// </summary>
        private void OnDebugPaused(IDebugControls controls)
        {
            if (IsConnected)
                Application.Instance.Invoke(() =>
                {
                    Tray.OnDebugUpdated();
                    _rcd.OnDebugPaused(controls);
                });
        }

        /// <summary>
        /// Handler for the OnDebugStopped event.
        /// </summary>
        private void OnDebugStopped(IDebugControls _)
        {
            // Cleared before the dispatch so that RCD.OnDebugStopped, which waits until no
            // StateCode is connected, sees this code as already stopped.
            IsConnected = false;
            Application.Instance.Invoke(() =>
            {
                Tray.OnDebugStopped();
                _rcd.OnDebugStopped();
            });
        }

        /// <summary>
        /// Handler for the OnDebugReset event.
        /// </summary>
        private void OnDebugReset(IDebugControls _)
        {
            Application.Instance.Invoke(() =>
            {
                // A reset refreshes the tray and command states without changing the connection or
                // the window state.
                Tray.OnDebugUpdated();
                RefreshState();
            });
        }

        /// <summary>
        /// Handler for the OnBreakpointsChanged event.
        /// </summary>
        private void OnBreakpointsChanged(DebugBreakpointCollection breakpoints)
        {
            Application.Instance.Invoke(() => Tray.Breakpoints.View.SetBreakpoints(Controls, Code));
        }

        /// <summary>
        /// Handler for the OnExpressionsChanged event.
        /// </summary>
        private void OnExpressionsChanged(DebugExpressionCollection expressions)
        {
            Application.Instance.Invoke(() => Tray.VariablesWatch.View.SetExpressions(Controls));
        }

        /// <summary>
        /// Handler for the OnVariablesWatchViewExpressionsChanged event.
        /// </summary>
        private void OnVariablesWatchViewExpressionsChanged()
        {
            Application.Instance.Invoke(() =>
            {
                // The handler is detached while pushing the view's expressions into the controls,
                // so the resulting Changed event does not feed them straight back into the view
                // and loop.
                Controls.Expressions.Changed -= OnExpressionsChanged;
                Controls.Expressions.Set(Tray.VariablesWatch.View.GetExpressions());
                Controls.Expressions.Changed += OnExpressionsChanged;
            });
        }

        /// <summary>
        /// Handler for the OnStackFrameSelectionChanged event.
        /// </summary>
        private void OnStackFrameSelectionChanged(ExecThread thread, ExecFrame frame)
        {
            // A null frame leaves the variable views as they were, but the selection is still
            // forwarded to the StackFrameSelected subscribers.
            if (!(frame is null))
            {
                Tray.Variables.View.ShowFrame(Controls, frame);
                Tray.VariablesWatch.View.ShowFrame(Controls, frame);
            }
            OnDebugStackFrameSelected(thread, frame);
        }

        /// <summary>
        /// Handler for the OnBreakpointsSelectionChanged event.
        /// </summary>
        private void OnBreakpointsSelectionChanged(DebugBreakpoint breakpoint)
        {
            OnDebugBreakpointSelected(breakpoint);
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Every subscription made in the constructor is undone here, because the code and its
        /// controls can outlive this StateCode and would otherwise keep it alive and keep calling
        /// into it.
        /// </summary>
        public void Dispose()
        {
            IsConnected = false;

            // Disconnect
            Code.ContextBegin -= OnCodeContextChanged;
            Code.ContextEnd -= OnCodeContextChanged;
            Controls.Connected -= OnDebugConnected;
            Controls.Paused -= OnDebugPaused;
            Controls.Continued -= OnDebugUpdated;
            Controls.SteppedOver -= OnDebugUpdated;
            Controls.SteppedIn -= OnDebugUpdated;
            Controls.SteppedOut -= OnDebugUpdated;
            Controls.Disconnected -= OnDebugStopped;
            Controls.Stopped -= OnDebugStopped;
            Controls.Resetted -= OnDebugReset;
            Controls.Breakpoints.Changed -= OnBreakpointsChanged;
            Controls.Expressions.Changed -= OnExpressionsChanged;

            // Disconnect tray.
            Tray.VariablesWatch.View.ExpressionsChanged -= OnVariablesWatchViewExpressionsChanged;
            Tray.CallStack.View.StackFrameSelectionChanged -= OnStackFrameSelectionChanged;
            Tray.Breakpoints.View.BreakpointSelectionChanged -= OnBreakpointsSelectionChanged;

            Tray.Dispose();
        }

        #endregion
    }
    #endregion

    #region Fields
    private static RCD s_rcd;
    private static RCDState s_state = RCDState.Stopped;
    private static readonly List<DebuggerCommand> s_commands = new List<DebuggerCommand>();
    private IDebugControls _pausedControls;

    private TableLayout _debugButtons;
    private CommandButton _debuggerRunDebugButton;
    private CommandButton _debuggerRunDebugAsyncButton;
    private CommandButton _debuggerContinueButton;
    private CommandButton _debuggerStepOverButton;
    private CommandButton _debuggerStepInButton;
    private CommandButton _debuggerStepOutButton;
    private CommandButton _debuggerDisconnectButton;

    private CommandButton _toggleLayoutButton;
    private CommandButton _toggleOutputButton;

    private static readonly IEnumerable<Type> s_commandTypes;
    #endregion
    #region Properties
    /// <summary>
    /// Gets/sets a value representing the Form Title.
    /// </summary>
    public static string WindowTitle { get; set; } = "Rhino Code Debugger";
    /// <summary>
    /// Gets/sets a value representing the Form start Size.
    /// </summary>
    public static Size WindowStartSize { get; set; } = new Size(500, 900);
    /// <summary>
    /// Gets/sets a value representing the Form Minimum Size.
    /// </summary>
    public static Size WindowMinimumSize { get; set; } = new Size(500, 900);
    /// <summary>
    /// Gets the form Padding.
    /// </summary>
    public static int LayoutPadding { get; }= 10;
    /// <summary>
    /// Gets the minimum layout Spacing.
    /// </summary>
    public static int LayoutSpacing { get; }= 5;
    /// <summary>
    /// Gets the wide window width.
    /// </summary>
    public static int WindowWideWidth { get; } = 1000;     

    public static bool WindowIsResizable { get; set; } = true;
    /// <summary>
    /// Gets the minimum dashboard height.
    /// </summary>
    public static int MinDashboardHeight { get; }

    /// <summary>
    /// Gets the minimum tray header height.
    /// </summary>
    public static int MinHeaderHeight { get; }

    /// <summary>
    /// Gets the minimum tray height.
    /// </summary>
    public static int MinTrayHeight { get; }

    /// <summary>
    /// Gets the minimum tray row item height.
    /// </summary>
    public static int MinItemHeight { get; }

    public static Padding OutputTrayPadding { get; } = new Padding(5);

    public DebuggerOutputTray DebugTerminal { get; } = new DebuggerOutputTray { Visible = false };

    public StatusTray StatusTray { get; } = new StatusTray
    {
        Height = MinTrayHeight,
        DisplayPointerCursor = true,
        TopBorderThickness = 1,
        LeftTraysPadding = 8,
        RightTraysPadding = 8
    };

    private readonly Panel _runContainer = new Panel();
    private readonly Panel _trayContainer = new Panel();

    private readonly List<StateCode> _codes = new List<StateCode>();

    private readonly RhinoCodeEditor.Controls.ControlTray.TrayCountingLabel _controlCounterLabel = new RhinoCodeEditor.Controls.ControlTray.TrayCountingLabel(Rhino.UI.Localization.LocalizeString("Debug Control", 375), Rhino.UI.Localization.LocalizeString("Debug Controls", 376), null) { ToolTip = "Number of Debug Control Connected" };
    private readonly DebuggerTray _emptyDebuggerTray = DebuggerTray.Empty;
    #endregion
    #region Events

    /// <summary>
    /// Event triggered when a debug operation is requested.
    /// This event will only be called if the code isn't called asynchronously
    /// </summary>
    public static event RCDDebugRequestedHandler DebugRequested;

    /// <summary>
    /// Event triggered when a stack frame is selected.
    /// </summary>
    public static event RCDStackFrameSelectedHandler StackFrameSelected;

    /// <summary>
    /// Event triggered when a breakpoint is selected.
    /// </summary>
    public static event RCDBreakpointSelectedHandler BreakpointSelected;
    #endregion
    #region Constructor
    /// <summary>
    /// The static constructor runs before any instance exists, so the sizes are ready for property
    /// initialisers such as the StatusTray height, and commands exist before InitLayout and
    /// InitMenus look them up.
    /// </summary>
    static RCD()
    {
        // Make sure command will be shown.
        MinDashboardHeight = 38;
        MinHeaderHeight = 30;
        MinTrayHeight = 25;
        MinItemHeight = 25;

        // Create commands from type listings.
        s_commandTypes = typeof(RCD).Assembly.GetTypes()
          .Where(t => !t.IsAbstract)
          .Where(t => typeof(DebuggerCommand).IsAssignableFrom(t))
          .Where(t => t.GetCustomAttributes(typeof(CommandIdAttribute), false).Any());

        // Add all available commands.
        foreach (Type type in s_commandTypes)
        {
            // Command types whose name starts with "Test" are skipped and never instantiated or
            // listed.
            if (type.Name.StartsWith("Test"))
                continue;
            DebuggerCommand command = (DebuggerCommand)Activator.CreateInstance(type);
            s_commands.Add(command);
        }

        // Add the event handler
        s_commands.ForEach(c => c.Executed += OnCommandExecuted);

        // Subscribe to theme change events.
        ThemeRegistry.ActiveThemeChanged += () => ChangeTheme();
    }
    #endregion

    #region Constructors

    

    /// <summary>
    /// Initializes a new instance of the <see cref="T:RCD"/> class.
    /// </summary>
    /// <param name="owner">The parent of this window.</param>
    private RCD(Window owner) : base(owner)
    {
        //Initialize Style
        InitStyles();

        //Initialize Tool Menus
        InitMenus();

        //Initialize form objects
        InitLayout();

        //Initialize form title bar and resizing
        CompactTitleBar = true;
        Resizable = WindowIsResizable;

        //Set the minimum and starting sizes
        SetSize(WindowStartSize, WindowMinimumSize);
        Title = WindowTitle;

        //Initialize
        State = RCDState.Stopped;
    }
    #endregion
    #region Methods

    /// <summary>
    /// Gets a state code based on the Code.Id provided if found, null if not.
    /// </summary>
    private StateCode FindStateCode(Guid id) => _codes.FirstOrDefault(s => s.Code.Id.Equals(id));

    /// <summary>
    /// Gets the active code.
    /// </summary>
    public StateCode ActiveCode { get; private set; }

    /// <summary>
    /// Gets the active controls.
    /// </summary>
    public IDebugControls ActiveControls => _pausedControls ?? ActiveCode?.Controls;

    /// <summary>
    /// Add code to debug.
    /// </summary>
    public void AddControls(Code code)
    {
        _codes.Add(new StateCode(this, code));

        // When currently paused, do not change the body.
        if (State != RCDState.Paused)
            FocusControls(code.Id);
        else
            RefreshState();
    }

    /// <summary>
    /// Remove code to debug.
    /// </summary>
    public void RemoveControls(Code code)
    {
        // Get reference.
        StateCode sc = FindStateCode(code.Id);
        
        // If the object exists.
        if (!(sc is null))
        {
            // Remove object from collection.
            _codes.Remove(sc);

            // When mathing, stop control.
            if(sc.IsConnected || _pausedControls == sc.Controls)
                sc.Stop();

            // When matching, dispose all populated elements.
            if (_trayContainer.Content == sc.Tray)
            {
                if (_codes.Any())
                    FocusControls(_codes.First().Code.Id);
                else
                    FocusControls(Guid.Empty);
            }
            else
                RefreshState();

            // Finalize disposal.
            sc.Dispose();
        }
    }

    /// <summary>
    /// Focus on a certain editor.
    /// </summary>
    /// <param name="id">The id of the code to focus on.</param>
    public void FocusControls(Guid id)
    {
        // Focusing the code that is already active does nothing, which also skips the status and
        // command refresh.
        if (ActiveCode is not null && ActiveCode.Code.Id == id)
            return;

        if (id == Guid.Empty)
        {
            ActiveCode = null;
            _trayContainer.Content = _emptyDebuggerTray;
        }
        else
        {
            var sc = FindStateCode(id);
            if (sc is not null)
            {
                ActiveCode = sc;

                // When we are not started, we do not know this yet.
                if (State is RCDState.Stopped)
                    if (ActiveCode.Code.CheckAsync().IsAsyncOrDefault())
                        _runContainer.Content = _debuggerRunDebugAsyncButton;
                    else
                        _runContainer.Content = _debuggerRunDebugButton;

                _trayContainer.Content = ActiveCode.Tray;
            }
        }

        RefreshState();
        UpdateStatusMessage();
    }

    /// <summary>
    /// Reset all active controls
    /// </summary>
    public void ResetControls()
    {
        ActiveControls?.Reset();
    }

    /// <summary>
    /// Remove all controls.
    /// </summary>
    public void ClearControls()
    {
        // Clearing is refused during a run or pause, because disposing a StateCode detaches the
        // handlers that would bring the window back to Stopped.
        if (State != RCDState.Stopped)
            return;

        foreach (StateCode sc in _codes)
            sc.Dispose();
        _codes.Clear();

        ActiveCode = null;
        _trayContainer.Content = _emptyDebuggerTray;
        UpdateStatusMessage();
        RefreshState();
    }

    /// <summary>
    /// Toggle all breakpoints.
    /// </summary>
    public void ToggleBreakpoints()
    {
        var code = ActiveCode?.Code;
        if (!(code is null))
        {
            var controls = ActiveControls;
            if (!(controls is null))
            {
                if (controls.Breakpoints.AreActive(code))
                    controls.Breakpoints.Deactivate(code);
                else
                    controls.Breakpoints.Activate(code);
            }
        }
    }

    /// <summary>
    /// Clear all breakpoints.
    /// </summary>
    public void ClearBreakpoints()
    {
        ActiveControls?.Breakpoints.Clear();
    }

    /// <summary>
    /// Request a debug operation.
    /// </summary>
    public void OnDebugRequested()
    {
        if (!(ActiveCode is null))
            DebugRequested?.Invoke(ActiveCode.Code);
    }

    /// <summary>
    /// Respond to the current execution.
    /// </summary>
    /// <param name="action">The response action.</param>
    public void RespondWith(DebugAction action)
    {
        _pausedControls?.Proceed(action);
    }
    /// <summary>
    /// Handler for OnDebugConnected event.
    /// </summary>
    private void OnDebugConnected()
    {
        State = RCDState.Started;
         _runContainer.Content = _debuggerContinueButton;
        StatusTray.ShowColor(StatusTray.DebugTrayColor);
    }

    /// <summary>
    /// Handler for OnDebugPaused event.
    /// </summary>
    /// <param name="controls"></param>
    private void OnDebugPaused(IDebugControls controls)
    {
        // Kept on top while paused so the debugger stays reachable over the application window;
        // reset only in the final stop.
        Topmost = true;
        _pausedControls = controls;
        State = RCDState.Paused;
    }

    /// <summary>
    /// Handler for OnDebugUpdated event.
    /// </summary>
    private void OnDebugUpdated()
    {
        // Any continue or step clears the paused controls, so RespondWith does nothing until the
        // next pause.
        _pausedControls = null;
        State = RCDState.Started;
    }

    /// <summary>
    /// Handler for OnDebugStopped event.
    /// </summary>
    private void OnDebugStopped()
    {
        // Final stop after all states are stopped.
        if (_codes.All(sc => !sc.IsConnected))
        {
            Topmost = false;

            _pausedControls = null;
            State = RCDState.Stopped;

            // When the main code is marked as async, provide the asynchronous button.
            Code code = ActiveCode?.Code;
            // After a stop, the run slot shows the async or the normal run button depending on the
            // active code; with no active code the normal button is used.
            if (!(code is null) && code.CheckAsync().IsAsyncOrDefault())
                _runContainer.Content = _debuggerRunDebugAsyncButton;
            else
                _runContainer.Content = _debuggerRunDebugButton;

            StatusTray.ClearMessage();
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        // Do proper shutdown when closing within debug mode.
        if (State != RCDState.Stopped)
            Execute<DebugStopCommand>();

        // Keep it alive!
        e.Cancel = true;
        // Clearing the owner detaches the hidden window from its parent; Open or Focus set a new
        // owner later.
        Owner = null;
        Visible = false;
    }

    /// <summary>
    /// Override window dispose.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // ClearControls returns without effect unless the state is Stopped, so attached codes are
        // only released here when no run is active.
        if (disposing)
            ClearControls();
        
        base.Dispose(disposing);
    }

    #endregion
    #region Methods Layout

    private void InitLayout()
    {
        // Configure debug buttons.
        _debuggerRunDebugButton = Find<RunDebugCommand>().CreateButton(false);
        _debuggerRunDebugAsyncButton = Find<RunDebugAsyncCommand>().CreateButton(false);
        _debuggerContinueButton = Find<DebugContinueCommand>().CreateButton(false);
        _debuggerStepOverButton = Find<DebugStepOverCommand>().CreateButton(false);
        _debuggerStepInButton = Find<DebugStepIntoCommand>().CreateButton(false);
        _debuggerStepOutButton = Find<DebugStepOutCommand>().CreateButton(false);
        _debuggerDisconnectButton = Find<DebugStopCommand>().CreateButton(false);

        _toggleLayoutButton = Find<ToggleDebuggerLayoutCommand>().CreateButton(false);
        _toggleOutputButton = Find<ToggleDebuggerOutputCommand>().CreateButton(false);

        _debugButtons = new TableLayout
        {
            Height = MinDashboardHeight,
            Spacing = new Size(RCEStyle.LayoutSpacing, RCEStyle.LayoutSpacing),
            Padding = new Padding(RCEStyle.LayoutPadding, 0, RCEStyle.LayoutPadding, 0),
            Rows =
        { new TableRow
          {
              Cells =
              {
                  _runContainer,
                  _debuggerStepOverButton,
                  _debuggerStepInButton,
                  _debuggerStepOutButton,
                  _debuggerDisconnectButton,
                  null,
                  _toggleLayoutButton,
                  _toggleOutputButton,
              },
          }}
        };

        StatusTray.Clicked += OnStatusTrayClicked;
        StatusTray.RightTray.AddToTray(_controlCounterLabel, false);

        // Create Layout
        Content = new TableLayout
        {
            Rows =
        {
          _debugButtons,

          new TableRow
          {
              Cells = { _trayContainer },
              ScaleHeight = true,
          },
          DebugTerminal,
          StatusTray
        }
        };

        UpdateTheme();
    }

    private void OnStatusTrayClicked(object sender, MouseEventArgs e)
    {
        Execute<ToggleDebuggerOutputCommand>();
    }

    private void UpdateStatusMessage()
    {
        _controlCounterLabel.SetCount(_codes.Count);
    }
    #endregion

    #region Methods Style

    private void InitMenus()
    {
        var mainMenu = new MainMenu { IncludeSystemItems = (MenuBarSystemItems)4 };

        // Debug
        var debugMenu = new CommandMenu
        {
            Text = "&Debug",
            Items =
            {
                Find<RunDebugCommand>().CreateMenuItem(),
                new SeparatorMenuItem(),
                Find<DebugContinueCommand>().CreateMenuItem(),
                Find<DebugStepOverCommand>().CreateMenuItem(),
                Find<DebugStepIntoCommand>().CreateMenuItem() ,
                Find<DebugStepOutCommand>().CreateMenuItem(),
                new SeparatorMenuItem(),
                Find<ToggleBreakpointsCommand>().CreateMenuItem(),
                Find<ClearBreakpointsCommand>().CreateMenuItem(),
                new SeparatorMenuItem(),
                Find<DebugStopCommand>().CreateMenuItem()
            }
        };

        // Window
        var windowMenu = new CommandMenu
        {
            Text = "&Window",
            Items =
            {
                Find<ToggleDebuggerOutputCommand>().CreateMenuItem(),
                Find<CopyOutputCommand>().CreateMenuItem(),
                Find<ClearOutputCommand>().CreateMenuItem(),
                new SeparatorMenuItem(),
                Find<ToggleDebuggerLayoutCommand>().CreateMenuItem(),
                new SeparatorMenuItem(),
                Find<CloseDebuggerCommand>().CreateMenuItem()
            }
        };

        mainMenu.Items.Add(debugMenu);
        mainMenu.Items.Add(windowMenu);

        Menu = mainMenu;
    }

    private void InitStyles()
    {
        // Apply default style.
        Style = "rhinocode.debugger";
    }

    public override void UpdateTheme()
    {
        base.UpdateTheme();

        Theme theme = ThemeRegistry.ActiveTheme;

        // Update components
        _emptyDebuggerTray.UpdateTheme();
        _debuggerRunDebugButton.UpdateTheme();
        _debuggerRunDebugAsyncButton.UpdateTheme();
        _debuggerContinueButton.UpdateTheme();
        _debuggerStepOverButton.UpdateTheme();
        _debuggerStepInButton.UpdateTheme();
        _debuggerStepOutButton.UpdateTheme();
        _debuggerDisconnectButton.UpdateTheme();
        _debugButtons.BackgroundColor = theme.FieldColor;
        foreach (StateCode sc in _codes)
            sc.UpdateTheme();
        // The output tray height is set to 200 on every theme update, so any other height is
        // replaced whenever the theme changes.
        DebugTerminal.Height = 200;
        DebugTerminal.UpdateTheme();
        StatusTray.UpdateTheme();
        ((MainMenu)Menu).UpdateTheme();
    }
    #endregion

    #region Static Methods Debugger

    /// <summary>
    /// Gets/Sets value for the current state.
    /// Refresh all commands when the state is set.
    /// </summary>
    public static RCDState State
    {
        get => s_state;
        // The state is static and shared by all commands; every assignment refreshes the enabled
        // state of every command, so setting the same value again still triggers a refresh.
        private set
        {
            s_state = value;
            RefreshState();
        }
    }

    /// <summary>
    /// Gets a value indicating if the form is open.
    /// </summary>
    public static bool IsOpen => s_rcd?.Visible ?? false;

    /// <summary>
    /// Gets a value indicating if the form is minimized.
    /// </summary>
    public static bool IsMinimized { get; private set;  }

    /// <summary>
    /// Create controls.
    /// </summary>
    /// <returns></returns>
    public static IDebugControls CreateControls() => new RCDDebugControls();


    #endregion

    #region Static Methods Form

    /// <summary>
    /// Opens the debugging window.
    /// </summary>
    /// <param name="owner">The parent of the window. Can be null.</param>
    public static void Open(Window owner)
    {
        if (s_rcd is null)
        {
            s_rcd = new RCD(owner);
            s_rcd.Show();
        }
        else
        {
            s_rcd.Owner = owner;
            s_rcd.Show();
            s_rcd.BringToFront();
        }
    }

    /// <summary>
    /// Attach the code to this debugging window.
    /// </summary>
    /// <param name="code">The code to attach.</param>
    public static void Attach(Code code)
    {
        if (code is null)
            throw new ArgumentNullException(nameof(code));
        // Attaching creates the window hidden, without an owner, when it does not exist yet; Open
        // later shows that same instance.
        s_rcd = s_rcd ?? new RCD(null);
        s_rcd.AddControls(code);
    }

    /// <summary>
    /// Detach the code from this debugging window.
    /// </summary>
    /// <param name="code">The code to detach.</param>
    public static void Detach(Code code)
    {
        if (s_rcd is null)
            return;
        // Breakpoint references to this code are dropped from its controls before the StateCode is
        // removed, since those controls may outlive the code.
        code.DebugControls?.Breakpoints.RemoveReferences(code);
        s_rcd.RemoveControls(code);
    }

    /// <summary>
    /// Focus on the controls matching the code with the provided id.
    /// </summary>
    /// <param name="owner">The new parent of the window. Can be null.</param>
    /// <param name="id">The id used to focus on the code controls.</param>
    public static void Focus(Window owner, Guid id)
    {
       // Focus requests are ignored while the window is hidden, so the displayed tray only follows
       // the editor while it is visible.
       if (s_rcd is null || !s_rcd.Visible)
            return;

        // When provided a Owner, change the Owner if different.
        if(!ReferenceEquals(s_rcd.Owner, owner))
            s_rcd.Owner = owner;

        s_rcd.FocusControls(id);
    }

    /// <summary>
    /// Minimizes the debugging window.
    /// </summary>
    public static void MinimizeOnExecute()
    {
        // The flag is set even with no window, so RecoverFromMinimize still clears it later.
        s_rcd?.Minimize();
        IsMinimized = true;
    }

    /// <summary>
    /// Brings focus to the debugging window again and restores it's size.
    /// </summary>
    public static void RecoverFromMinimize()
    {
        if (IsMinimized)
        {
            IsMinimized = false;
            // Bringing to front is only attempted once the form has loaded.
            if (s_rcd?.Loaded ?? false)
                s_rcd?.BringToFront();
        }
    }

    /// <summary>
    /// Gets the push terminal stream.
    /// </summary>
    public static TerminalStream GetOutputStream() => s_rcd?.DebugTerminal.GetOutputStream();

    /// <summary>
    /// Handler for the OnDebugStackFrameSelected event.
    /// </summary>
    private static void OnDebugStackFrameSelected(ExecThread thread, ExecFrame frame)
    {
        StackFrameSelected?.Invoke(thread, frame);
    }

    /// <summary>
    /// Handler for the OnDebugBreakpointSelected event.
    /// </summary>
    private static void OnDebugBreakpointSelected(DebugBreakpoint breakpoint)
    {
        BreakpointSelected?.Invoke(breakpoint);
    }

    #endregion

    #region Static Methods Commands

    /// <summary>
    /// Executes a command that was triggered from an input device.
    /// </summary>
    private static void OnCommandExecuted(object sender, EventArgs e)
    {
        // The top level form is closed, so simply return
        if (s_rcd is null)
            return;

        // Get the command to run (which is the sender)
        var command = (DebuggerCommand)sender;

        command.ExecuteWith(s_rcd);
    }

    /// <summary>
    /// Find all commands that are linked with the provided command type.
    /// </summary>
    /// <typeparam name="TCommand">The command type to search for.</typeparam>
    public static IEnumerable<DebuggerCommand> FindAll<TCommand>() where TCommand : DebuggerCommand =>
        s_commands.OfType<TCommand>();

    /// <summary>
    /// Finds the first appearing command that is linked with the provided command type.
    /// </summary>
    /// <typeparam name="TCommand">The command type to search for.</typeparam>
    public static TCommand Find<TCommand>() where TCommand : DebuggerCommand =>
        FindAll<TCommand>().FirstOrDefault() as TCommand;

    /// <summary>
    /// Finds the first appearing command that is linked with command id provided.
    /// </summary>
    /// <param name="commandId">The command id to search for.</param>
    public static DebuggerCommand Find(string commandId) =>
        FindAll<DebuggerCommand>().FirstOrDefault(c => c.ID == commandId);

    /// <summary>
    /// Executes the first appearing command that is linked with the provided command type.
    /// </summary>
    /// <typeparam name="TCommand">The command type to search for and execute.</typeparam>
    public static void Execute<TCommand>() where TCommand : DebuggerCommand
    {
        // An unknown command type gives null from Find, and then nothing runs.
        var command = Find<TCommand>();
        command?.Execute();
    }
    #endregion

    #region Static Methods Updaters

    /// <summary>
    /// Method that will update all registered command states.
    /// <para>When no window is open, all commands will be disabled, because the state is unknown.</para>
    /// </summary>
    private static void RefreshState()
    {
        // Case : The form does not exist yet, all commands will be disabled.
        if (s_rcd is null)
        {
            foreach (DebuggerCommand command in s_commands)
                command.Enabled = false;
        }
        // Case : The form exists, update all commands for it's current state. 
        else
        {
            // All visible commands are configured for their states here.
            foreach (DebuggerCommand command in s_commands)
                command.UpdateState(s_rcd);
        }
    }

    /// <summary>
    /// Updates the form theme if open to the latest theme.
    /// </summary>
    public static void ChangeTheme()
    {
        if (s_rcd is null)
            return;

        s_rcd.UpdateTheme();
    }
    #endregion
}
