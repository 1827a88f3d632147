using Rhino.Runtime.Code.Execution.Debugging;
using RhinoCodeEditor.Debugger.Views;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

/// <summary>
/// A console tray showing one debugger view of the active code. With clearOnStop the view shows
/// only while the code is being debugged (a call stack); without, it shows the code's debug
/// controls at any time (breakpoints, watch expressions).
/// </summary>
internal abstract class BaseConsoleDebuggerTray<TView> : BaseConsoleTray, IStatedControl
    where TView : Control, IDebuggerView, new()
{
  protected readonly TView m_view = new TView();
  private readonly bool _clearOnStop;
  private Code _code;

  protected BaseConsoleDebuggerTray(ICommands cmds, string header, CodeEditorLaunchOptions options, bool clearOnStop)
    : base(header)
  {
    _clearOnStop = clearOnStop;
    m_container.Content = m_view;
  }

  public TView DebugView => m_view;

  public override bool HasContent => m_view.Count > 0;

  public override void ClearContents()
  {
    _code = null;
    m_view.Clear();
    ContentUpdated();
  }

  public StateScope StateScope =>
    StateScope.CurrentStateChange | StateScope.ActiveCodeChange | StateScope.CodeDebuggerChange |
    StateScope.CodeDebuggerBreakpointsChange | StateScope.CodeDebuggerExpressionsChange | StateScope.CodeDebuggerLockedContextsChange;

  public void UpdateState(RCE rce)
  {
    var code = rce.ActiveState.ActiveCode?.Code;
    bool debugging = rce.ActiveState.CurrentState == EditorState.DebuggingCode;
    if (code?.DebugControls is not { } controls || (_clearOnStop && !debugging))
    {
      if (_code is not null)
        ClearContents();
      return;
    }

    if (!ReferenceEquals(_code, code))
    {
      _code = code;
      ViewRun(controls);
      m_view.View(code, controls);
    }
    else
      m_view.OnDebugUpdated(code, controls);

    ContentUpdated();
  }

  /// <summary>
  /// A run of the viewed code starts: the view is told so before it shows the code.
  /// </summary>
  protected virtual void ViewRun(IDebugControls controls) => m_view.OnDebugStarted(_code, controls);
}
