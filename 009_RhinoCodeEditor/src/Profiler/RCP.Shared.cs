using Ed = Eto.Drawing;
using Ef = Eto.Forms;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Execution.Profiling;
using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Profiler.Controls;
using RhinoCodeEditor.Controls;
using System.IO;
using System;
using System.Linq;
using RhinoCodeEditor.Profiler.Commands;
using System.Collections.Generic;
using RhinoCodeEditor.Editor.Panels;
using System.Collections;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodeEditor.Profiler
{
  /// <summary>
  /// Main form for the Rhino Code Profiler.
  /// </summary>
  partial class RCP
  {
    #region Nested Types

    /// <summary>
    /// Helper container for managing a single profiler session.
    /// </summary>
    public sealed partial class StateCode : IDisposable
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
      /// Gets the active profiler this state is connected to.
      /// </summary>
      public IProfiler Profiler { get; private set; }

      /// <summary>
      /// Gets the active result tray that is displaying info for this state.
      /// </summary>
      public QueryTray Tray { get; private set; }

      /// <summary>
      /// Gets whether the profiler is connected or not.
      /// </summary>
      public bool IsConnected => _connected;

      #endregion

      #region Methods

      /// <summary>
      /// Triggered from <see cref="RCP"/> to update theme on profiler queries being displayed.
      /// </summary>
      public void UpdateTheme()
      {
        // Only query views that implement IThemedControl are refreshed. Other tabs in the tray
        // keep their current look.
        foreach (var queryView in Tray.QueryTabs.All.OfType<IThemedControl>())
          queryView.UpdateTheme();
      }

      /// <summary>
      /// Disposes this state and clean up resources.
      /// </summary>
      public void Dispose()
      {
        // The code reference is dropped first, so this state no longer points at the script once
        // disposal starts.
        Code = null;

        // This handler is detached before the tray is disposed. Otherwise, a query that completes
        // later could reach a disposed tray.
        Profiler.QueryCompleted -= Profiler_QueryCompleted;
        (Tray.Dispatcher as Ef.Control)?.Dispose();

        // The tray's dispatcher control is disposed on the line above, before the tray itself.
        Tray.Dispose();
        // Once Tray is null, this state must not be reused. UpdateTheme would dereference it.
        Tray = null;
      }

      #endregion
    }

    #endregion
  }

  /// <summary>
  /// Main form for the Rhino Code Profiler.
  /// </summary>
  partial class RCP
  {
    #region Properties

    /// <summary>
    /// Gets the state of the Rhino Code Profiler.
    /// </summary>
    public static RCPState State => s_state;

    /// <summary>
    /// Gets whether the profiler is currently running.
    /// </summary>
    public static bool IsOpen => s_instance != null;

    /// <summary>
    /// Gets whether the profiler is currently running, but minimized.
    /// </summary>
    public static bool IsMinimized => s_minned;

    #endregion

    #region Events

    /// <summary>
    /// Triggered when a profile has been requested to run.
    /// </summary>
    public static event RCPProfileRequestedHandler ProfileRequested;

    #endregion

    #region Methods

    /// <summary>
    /// Create a profiler tied to the Rhino Code Profiler.
    /// </summary>
    public static IProfiler CreateProfiler()
    {
      // Every profiler made here is bound to the profiler framework. Other profilers from the
      // session are not tied to this window.
      var profiler = ProfilerSession.CreateProfiler();
      profiler.SetFramework(RCPFramework.Instance);

      return profiler;
    }

    /// <summary>
    /// Triggers <see cref="ProfileRequested"/> from <see cref="RCP"/>.
    /// </summary>
    public void OnProfileRequested()
    {
      // Subscribers receive this instance as the sender. The arguments object carries no payload.
      ProfileRequested?.Invoke(this, new RCPProfileRequestedArgs());
    }

    /// <summary>
    /// Opens the Rhino Code Profiler.
    /// </summary>
    public static void Open(Ef.Window owner)
    {
      // There is only one profiler window at a time. A second Open reuses the existing instance
      // instead of building a new one.
      if (!(s_instance is RCP rcp))
      {
        rcp = new RCP();
        // The owner is assigned only when the window is first created. Later calls keep the
        // original owner.
        rcp.Owner = owner;
        rcp.Show();
      }

      // The window is centered and raised on every call, whether it was just created or already
      // open.
      rcp.Center();
      rcp.BringToFront();
    }

    /// <summary>
    /// Attaches the profiler controls to the given code.
    /// </summary>
    public static void Attach(Code code)
    {
      // This does nothing when the profiler window is not open, so a profiled run still executes
      // without it.
      RCP profilerScreen = s_instance as RCP;
      profilerScreen?.AddProfiler(code);
    }

    /// <summary>
    /// Detaches the profiler controls to the given code.
    /// </summary>
    public static void Detach(Code code)
    {
      // Like Attach, this does nothing when no profiler window is open.
      RCP profilerScreen = s_instance as RCP;
      profilerScreen?.RemoveProfiler(code);
    }

    /// <summary>
    /// Focus the profiler tray that references the given file identifier.
    /// </summary>
    public static void Focus(Ef.Window owner, Guid id)
    {
      // The instance is read before Open is called, so the null-conditional call below sees the
      // value from before Open.
      var profilersScreen = s_instance as RCP;
      if (profilersScreen == null)
        Open(owner);

      profilersScreen?.FocusProfiler(id);
    }

    /// <summary>
    /// Minimizes the profiler, if it is open when profiling is requested.
    /// </summary>
    public static void MinimizeOnExecute()
    {
      var profilerScreen = s_instance as RCP;
      if (profilerScreen != null)
      {
        // s_minned follows WindowState only when the window exists. With no window, the flag is
        // left unchanged.
        profilerScreen.WindowState = Ef.WindowState.Minimized;
        s_minned = true;
      }
    }

    /// <summary>
    /// Triggered from an editor screen to recover from a minimized state.
    /// </summary>
    public static void RecoverFromMinimize()
    {
      var profilerScreen = s_instance as RCP;
      if (profilerScreen != null)
      {
        // This reverses MinimizeOnExecute. It also clears the flag that IsMinimized reports.
        profilerScreen.WindowState = Ef.WindowState.Normal;
        s_minned = false;
      }
    }

    /// <summary>
    /// Helper that will print results to the profiler output window.
    /// </summary>
    public static void DumpResults(IQueryResult results)
    {
      // Each call opens a new stream and disposes it, so every result line is written and closed
      // on its own.
      using (var stream = RCPOffStream.Instance.CreateStream())
      using (var writer = new StreamWriter(stream))
        writer.WriteLine($"Query [{results.Request}] ran in: {results.Duration}");
    }

    #endregion

    #region Commands

    /// <summary>
    /// Gets all registered profiler commands for a specific type.
    /// </summary>
    public static IEnumerable<ProfilerCommand> FindAll<TCommand>() where TCommand : ProfilerCommand
    {
      // This is a lazy iterator. s_commands is read only when a caller enumerates the result, not
      // when FindAll is called.
      foreach (var command in s_commands)
      {
        if (command is TCommand)
          yield return command;
      }
    }

    /// <summary>
    /// Gets a specific registered profiler command for the given type.
    /// </summary>
    public static TCommand Find<TCommand>() where TCommand : ProfilerCommand
    {
      // Returns the first registered match in registration order, or null if no command of that
      // type is registered.
      return FindAll<TCommand>().FirstOrDefault() as TCommand;
    }

    /// <summary>
    /// Gets a specific registered profiler command by identifier.
    /// </summary>
    public static ProfilerCommand Find(string commandId)
    {
      // Compares identifiers with ordinal, case-sensitive string equality. Returns null when
      // nothing matches.
      return s_commands.FirstOrDefault(c => c.Id == commandId);
    }

    /// <summary>
    /// Executes a specific registered profiler command for the given type.
    /// </summary>
    public static void Execute<TCommand>() where TCommand : ProfilerCommand
    {
      // Each call builds a new default context. No caller state reaches the command.
      IProfilerExecutionContext ctx = new DefaultContext();

      var cmd = Find<TCommand>();
      // Does nothing when no command of the requested type is registered.
      cmd?.Execute(ctx);
    }

    #endregion
  }

  /// <summary>
  /// Main form for the Rhino Code Profiler.
  /// </summary>
  partial class RCP
  {
    #region Themes

    /// <summary>
    /// Gets or sets the title for the application window
    /// </summary>
    public static string WindowTitle
    {
      // Plain static storage. Changing it affects only windows built after the change.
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
    /// Gets or sets whether the profiler is resizable.
    /// </summary>
    public static bool WindowIsResizable
    {
      // Shared by every instance because it is static.
      set => s_windowIsResizable = value;
      get => s_windowIsResizable;
    }

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Profiler UI.
    /// </summary>
    public static int MinDashboardHeight => s_panelMinDashboardHeight;

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Profiler UI.
    /// </summary>
    public static int MinHeaderHeight => s_panelMinHeaderHeight;

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Profiler UI.
    /// </summary>
    public static int MinTrayHeight => s_panelMinTrayHeight;

    /// <summary>
    /// Gets the standard minimum panel height uesd in the Rhino Code Profiler UI.
    /// </summary>
    public static int MinItemHeight => s_panelMinItemHeight;

    #endregion

    #region Methods

    /// <summary>
    /// Triggered from <see cref="RhinoCodeEditor.Editor.RCE"/> to update theme on open profiler.
    /// </summary>
    public static void ChangeTheme()
    {
      // Does nothing when the profiler is closed. A window opened later picks up the theme when it
      // is built.
      if (s_instance is RCP rcp)
        rcp.UpdateTheme();
    }

    #endregion
  }
}
