using System.Linq;
using System.Collections.Generic;

using Ed = Eto.Drawing;
using Ef = Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;

using RhinoCodeEditor.Debugger.Commands;
using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Controls;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Debugger
{
  /// <summary>
  /// Main form for the Rhino Code Debugger.
  /// </summary>
  partial class RCD
  {
    #region Nested Types

    /// <summary>
    /// Helper container for managing a single debug controls session.
    /// </summary>
    public sealed partial class StateCode : System.IDisposable
    {
      #region Fields

      /// <summary>
      /// Set only by connection code in the other parts of this class. Until then, IsConnected
      /// reports false.
      /// </summary>
      bool _connected = false;

      #endregion

      #region Properties

      /// <summary>
      /// Gets the active code instance this state is controlling.
      /// </summary>
      public Code Code { get; private set; }

      /// <summary>
      /// Gets the active controls this state is connected to.
      /// </summary>
      public IDebugControls Controls { get; private set; }

      /// <summary>
      /// Gets the active result tray that is displaying info for this state.
      /// </summary>
      public DebuggerTray Tray { get; private set; }

      /// <summary>
      /// Gets whether the debug controls are connected or not.
      /// </summary>
      public bool IsConnected => _connected;

      #endregion

      #region Handlers

      /// <summary>
      /// Adds a new watch expression to the debug controls.
      /// </summary>
      public void AddWatchExpression()
      {
        // Nothing is sent while the debug controls are not connected.
        if (!IsConnected)
          return;

        // This fixed expression is what gets sent to the debug controls.
        const string testExpression = "this";

        // Pending tasks are cleared before the statement is sent, so the console shows only the
        // output that follows.
        Tray.TaskConsole.Tasks.Clear();
        Controls?.DebugStatement(testExpression);
      }

      /// <summary>
      /// Stops the debug operation.
      /// </summary>
      public void Stop()
      {
        // The tray's tasks are cleared even if Controls is null, so Tray must still be set at this
        // point.
        Tray.TaskConsole.Tasks.Clear();
        Controls?.Stop();
      }

      /// <summary>
      /// Triggered from <see cref="RCD"/> to update theme on debug controls being displayed.
      /// </summary>
      public void UpdateTheme()
      {
        // Only open drawers are re-themed. Closed drawers keep their old look until they are
        // refreshed some other way.
        if (Tray.BreakpointTabs.Drawer.IsOpen)
          foreach (var itemTab in Tray.BreakpointTabs.All.OfType<IThemedControl>())
            itemTab.UpdateTheme();

        if (Tray.VariableTabs.Drawer.IsOpen)
          foreach (var itemTab in Tray.VariableTabs.All.OfType<IThemedControl>())
            itemTab.UpdateTheme();

        if (Tray.StacktraceTabs.Drawer.IsOpen)
          foreach (var itemTab in Tray.StacktraceTabs.All.OfType<IThemedControl>())
            itemTab.UpdateTheme();

        if (Tray.WatchTabs.Drawer.IsOpen)
          foreach (var itemTab in Tray.WatchTabs.All.OfType<IThemedControl>())
            itemTab.UpdateTheme();

        // The task console is a single control, not a tab set, so it is themed directly.
        if (Tray.TaskConsole.Drawer.IsOpen)
          Tray.TaskConsole.UpdateTheme();
      }

      /// <summary>
      /// Disposes this state and clean up resources.
      /// </summary>
      public void Dispose()
      {
        // Code is cleared and the handlers are detached only when controls were attached.
        if (Controls != null)
        {
          Code = null;

          // All three debug events must be unhooked so that late events cannot reach a disposed
          // tray.
          Controls.DebugStarted -= Controls_DebugStarted;
          Controls.DebugBreakpoint -= Controls_DebugBreakpoint;
          Controls.DebugCompleted -= Controls_DebugCompleted;

          Controls = null;
        }

        (Tray.Dispatcher as Ef.Control)?.Dispose();

        // The dispatcher control is disposed before the tray. After this, the state must not be
        // reused.
        Tray.Dispose();
        Tray = null;
      }

      #endregion
    }

    #endregion
  }

  /// <summary>
  /// Main form for the Rhino Code Debugger.
  /// </summary>
  partial class RCD
  {
    #region Properties

    /// <summary>
    /// Gets the state of the Rhino Code Debugger.
    /// </summary>
    public static RCDState State => s_state;

    /// <summary>
    /// Gets whether the debugger is currently running.
    /// </summary>
    public static bool IsOpen => s_instance != null;

    /// <summary>
    /// Gets whether the debugger is currently running, but minimized.
    /// </summary>
    public static bool IsMinimized => s_minned;

    #endregion

    #region Events

    /// <summary>
    /// Triggered when a debug action has been requested.
    /// </summary>
    public static event RCDDebugRequestedHandler DebugRequested;

    /// <summary>
    /// Triggered when a stack frame item has been selected.
    /// </summary>
    public static event RCDStackFrameSelectedHandler StackFrameSelected;

    /// <summary>
    /// Triggered when a breakpoint item has been selected.
    /// </summary>
    public static event RCDBreakpointSelectedHandler BreakpointSelected;

    #endregion

    #region Methods

    /// <summary>
    /// Create debug controls tied to the Rhino Code Debugger.
    /// </summary>
    public static IDebugControls CreateControls()
    {
      // Every set of controls made here sends its requests through the debugger framework.
      var controls = new RCDDebugControls();
      controls.SetRequestor(RCDFramework.Instance);

      return controls;
    }

    /// <summary>
    /// Triggers <see cref="DebugRequested"/> from <see cref="RCD"/>.
    /// </summary>
    public void OnDebugRequested()
    {
      // Subscribers receive the code of the active state, or null when there is none.
      DebugRequested?.Invoke(ActiveCode?.Code);
    }

    /// <summary>
    /// Triggered from an editor tray component to perform a debug operation.
    /// <para>THIS RUNS ON WHATEVER THREAD SUBSCRIBERS ARE CALLED FROM</para>
    /// </summary>
    public void RespondWith(DebugAction action)
    {
      // With no active code state, the action is ignored.
      var state = ActiveCode;
      if (state == null)
        return;

      // The action goes only to the controls of the active code, not to every attached session.
      RCDFramework.RespondWith(action, state.Controls);
    }

    /// <summary>
    /// Opens the Rhino Code Debugger.
    /// </summary>
    public static void Open(Ef.Window owner)
    {
      // There is only one debugger window at a time. A second Open reuses the existing instance.
      if (!(s_instance is RCD rcd))
      {
        rcd = new RCD();
        // The owner is set only when the window is created.
        rcd.Owner = owner;
        rcd.Show();
      }

      // The window is centered and raised on every call.
      rcd.Center();
      rcd.BringToFront();
    }

    /// <summary>
    /// Attaches the debug controls to the given code.
    /// </summary>
    public static void Attach(Code code)
    {
      // Does nothing when the debugger window is not open. Code still runs without it.
      RCD debuggerScreen = s_instance as RCD;
      debuggerScreen?.AddControls(code);
    }

    /// <summary>
    /// Detaches the debug controls to the given code.
    /// </summary>
    public static void Detach(Code code)
    {
      // Does nothing when no debugger window is open.
      RCD debuggerScreen = s_instance as RCD;
      debuggerScreen?.RemoveControls(code);
    }

    /// <summary>
    /// Focus the debugger tray that references the given file identifier.
    /// </summary>
    public static void Focus(Ef.Window owner, System.Guid id)
    {
      // The instance is read before Open is called, so the null-conditional call below sees the
      // value from before Open.
      var debuggerScreen = s_instance as RCD;
      if (debuggerScreen == null)
        Open(owner);

      debuggerScreen?.FocusControls(id);
    }

    /// <summary>
    /// Minimizes the debugger, if it is open when running a debug operation.
    /// </summary>
    public static void MinimizeOnExecute()
    {
      var debuggerScreen = s_instance as RCD;
      if (debuggerScreen != null)
      {
        // s_minned follows WindowState only when the window exists.
        debuggerScreen.WindowState = Ef.WindowState.Minimized;
        s_minned = true;
      }
    }

    /// <summary>
    /// Triggered from an editor screen to recover from a minimized state.
    /// </summary>
    public static void RecoverFromMinimize()
    {
      var debuggerScreen = s_instance as RCD;
      if (debuggerScreen != null)
      {
        // This reverses MinimizeOnExecute and clears the IsMinimized flag.
        debuggerScreen.WindowState = Ef.WindowState.Normal;
        s_minned = false;
      }
    }

    /// <summary>
    /// Gets the terminal output rendering tray used for debug logging.
    /// </summary>
    public static TerminalStream GetOutputStream()
    {
      // Every caller receives the same shared output stream instance.
      return RCDOutputStream.Instance;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Gets all registered debugger commands for a specific type.
    /// </summary>
    public static IEnumerable<DebuggerCommand> FindAll<TCommand>() where TCommand : DebuggerCommand
    {
      // This is a lazy iterator. s_commands is read only when the result is enumerated.
      foreach (var command in s_commands)
      {
        if (command is TCommand)
          yield return command;
      }
    }

    /// <summary>
    /// Gets a specific registered debugger command for the given type.
    /// </summary>
    public static TCommand Find<TCommand>() where TCommand : DebuggerCommand
    {
      // Returns the first registered match, or null if none exists.
      return FindAll<TCommand>().FirstOrDefault() as TCommand;
    }

    /// <summary>
    /// Gets a specific registered debugger command by identifier.
    /// </summary>
    public static DebuggerCommand Find(string commandId)
    {
      // Uses ordinal, case-sensitive comparison. Returns null when nothing matches.
      return s_commands.FirstOrDefault(c => c.Id == commandId);
    }

    /// <summary>
    /// Executes a specific registered debugger command for the given type.
    /// </summary>
    public static void Execute<TCommand>() where TCommand : DebuggerCommand
    {
      // Each call builds a new default context.
      IDebuggerExecutionContext ctx = new DefaultContext();

      var cmd = Find<TCommand>();
      // Does nothing when the command is not registered.
      cmd?.Execute(ctx);
    }

    #endregion
  }

  /// <summary>
  /// Main form for the Rhino Code Debugger.
  /// </summary>
  partial class RCD
  {
    #region Themes

    /// <summary>
    /// Gets or sets the title for the application window
    /// </summary>
    public static string WindowTitle
    {
      get => s_windowTitle;
      set => s_windowTitle = value;
    }

    /// <summary>
    /// Gets or sets the starting dimensions for the window.
    /// </summary>
    public static Ed.Size WindowStartSize
    {
      get => s_windowStartSize;
      set => s_windowStartSize = value;
    }

    /// <summary>
    /// Gets or sets the minimum dimensions for the window.
    /// </summary>
    public static Ed.Size WindowMinimumSize
    {
      get => s_windowMinSize;
      set => s_windowMinSize = value;
    }

    /// <summary>
    /// Gets the minimum layout padding applicable to the application window.
    /// </summary>
    public static int LayoutPadding => s_layoutPadding;

    /// <summary>
    /// Gets the minimum layout spacing applicable to the application window.
    /// </summary>
    public static int LayoutSpacing => s_layoutSpacing;

    /// <summary>
    /// Gets the minimum width for the wide state of the RCD layout panes.
    /// </summary>
    public static int WindowWideWidth => s_windowWideWidth;

    /// <summary>
    /// Gets or sets whether the debugger is resizable.
    /// </summary>
    public static bool WindowIsResizable
    {
      set => s_windowIsResizable = value;
      get => s_windowIsResizable;
    }

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Debugger UI.
    /// </summary>
    public static int MinDashboardHeight => s_panelMinDashboardHeight;

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Debugger UI.
    /// </summary>
    public static int MinHeaderHeight => s_panelMinHeaderHeight;

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Debugger UI.
    /// </summary>
    public static int MinTrayHeight => s_panelMinTrayHeight;

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Debugger UI.
    /// </summary>
    public static int MinItemHeight => s_panelMinItemHeight;

    /// <summary>
    /// Gets the standard padding used in the Rhino Code Debugger UI debug output terminal.
    /// </summary>
    public static Ed.Padding OutputTrayPadding => s_panelOuputTrayPadding;

    #endregion

    #region Methods

    /// <summary>
    /// Triggered from <see cref="RhinoCodeEditor.Editor.RCE"/> to update theme on open debug controls.
    /// </summary>
    public static void ChangeTheme()
    {
      // Does nothing when the debugger window is closed.
      if (s_instance is RCD rcd)
        rcd.UpdateTheme();
    }

    #endregion
  }
}
