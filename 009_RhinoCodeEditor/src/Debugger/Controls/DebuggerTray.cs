/*
 * Debugger side panel for one piece of code: a header with a code label, a context label and
 * previous, next and reset buttons, above a stack of variables, watch, call-stack and breakpoints
 * sections. The public constructor binds the code's DebugControls, and OnDebugConnected,
 * OnDebugUpdated and OnDebugStopped pass that same object to each section in turn. On update and
 * stop the context label is first refreshed from the paused thread's top frame. The watch and
 * breakpoints sections start collapsed.
 */
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Commands;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using System.Linq;

namespace RhinoCodeEditor.Debugger.Controls
{
  class DebuggerTray : HeaderedPanel
  {
    readonly IDebugControls _controls;
    public VariablesTrayItem Variables { get; } = new VariablesTrayItem();
    public VariablesWatchTrayItem VariablesWatch { get; } = new VariablesWatchTrayItem()
    {
      Collapsed = true
    };
    public CallStackTrayItem CallStack { get; } = new CallStackTrayItem();
    public BreakpointsTrayItem Breakpoints { get; } = new BreakpointsTrayItem()
    {
      Collapsed = true
    };
    readonly CodeLabel _codeLabel = new CodeLabel()
    {
      Spacing = 5,
    };
    readonly ControlTray.TrayContextLabel _ctxLabel = new ControlTray.TrayContextLabel()
    {
      TextAlignment = TextAlignment.Right,
    };
    readonly ControlStack _debugViews = new ControlStack();
    /// <summary>
    /// Builds only the layout and leaves _controls null; the public constructor chains to it and
    /// Empty uses it directly.
    /// </summary>
    DebuggerTray()
    {
      m_header.LeftTray.AddToTray(_codeLabel, false);
      m_header.RightTray.AddToTray(_ctxLabel, false);
      m_header.RightTray.AddSpacerToTray(5);
      m_header.RightTray.AddToTray(RCD.Find<ShowPreviousRunCommand>().CreateButton(true), false);
      m_header.RightTray.AddToTray(RCD.Find<ShowNextResultsCommand>().CreateButton(true), false);
      m_header.RightTray.AddSeparatorToTray(true);
      m_header.RightTray.AddToTray(RCD.Find<ResetResultsCommand>().CreateButton(true), false);
      m_header.LeftTraysSpacing = RCD.LayoutSpacing;
      m_header.RightTraysSpacing = RCD.LayoutSpacing;
      m_header.LeftTraysPadding = RCD.LayoutPadding;
      m_header.RightTraysPadding = RCD.LayoutPadding;
      _debugViews.AddItem(Variables);
      _debugViews.AddItem(VariablesWatch);
      _debugViews.AddItem(CallStack);
      _debugViews.AddItem(Breakpoints);
      m_container.Content = _debugViews;
      HeaderHeight = RCD.MinHeaderHeight;
    }
    /// <summary>
    /// Binds the breakpoints and watch views to this code's controls before any debug event
    /// arrives, and shows the code in the header label.
    /// </summary>
    public DebuggerTray(Rhino.Runtime.Code.Code code) : this()
    {
      _controls = code.DebugControls;
      Breakpoints.View.SetBreakpoints(_controls, code);
      VariablesWatch.View.SetExpressions(_controls);
      _codeLabel.UpdateFrom(code);
    }
    public override void UpdateTheme()
    {
      base.UpdateTheme();
      Variables.UpdateTheme();
      VariablesWatch.UpdateTheme();
      CallStack.UpdateTheme();
      Breakpoints.UpdateTheme();
    }
    public void OnDebugConnected()
    {
      Variables.OnDebugStarted(_controls);
      VariablesWatch.OnDebugStarted(_controls);
      CallStack.OnDebugStarted(_controls);
      Breakpoints.OnDebugStarted(_controls);
    }
    public void OnDebugUpdated()
    {
      // The context label is refreshed before the sections so it matches the frame they are about
      // to show.
      ShowPausedRun();
      Variables.OnDebugUpdated(_controls);
      VariablesWatch.OnDebugUpdated(_controls);
      CallStack.OnDebugUpdated(_controls);
      Breakpoints.OnDebugUpdated(_controls);
    }
    public void OnDebugStopped()
    {
      ShowPausedRun();
      Variables.OnDebugStopped(_controls);
      VariablesWatch.OnDebugStopped(_controls);
      CallStack.OnDebugStopped(_controls);
      Breakpoints.OnDebugStopped(_controls);
    }
    public void ShowPausedRun()
    {
      // Takes the first frame of the current thread: a frame with an Unknown context selects the
      // results' last context, a known context is selected directly, and no thread or no frames
      // clears the label.
      var frame = _controls.Results.CurrentThread?.Frames.FirstOrDefault();
      if (frame != null)
      {
        if (frame.ContextId == ContextIdentity.Unknown)
          _ctxLabel.SelectContext(_controls.Results.GetLastContext());
        else
          _ctxLabel.SelectContext(frame.ContextId);
      }
      else
        _ctxLabel.SetNone();
    }
    public void ShowPreviousResults()
    {
    }
    public void ShowNextResults()
    {
    }
    /// <summary>
    /// Shared disabled placeholder built with the private constructor, so no debug controls are
    /// bound to it.
    /// </summary>
    public static DebuggerTray Empty { get; } = new DebuggerTray() { Enabled = false };
  }
}
