/*
 * Generic base for collapsible debugger tray sections, each hosting one DebuggerView type. The
 * constructor puts toggle and focus buttons at the start of the header's left tray, places the
 * view in the body and subscribes to the commands' Executed events and the view's
 * SelectionChanged. Debug start, update and stop calls are passed straight to the view, and each
 * command's Highlighted flag tracks the collapsed or focused state.
 */
using System;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Views;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code.Execution.Debugging;
using RhinoCodeEditor.Commands;

namespace RhinoCodeEditor.Debugger.Controls
{
  abstract class DebuggerTrayItem<TDebuggerView> : ControlStackItem where TDebuggerView : DebuggerView, new()
  {
    public TDebuggerView View { get; } = new TDebuggerView();
    protected readonly CommandButton m_toggleCommandButton;
    /// <summary>
    /// Each instance creates its own focus command, all sharing the same ID string.
    /// </summary>
    protected BaseCommand FocusViewCommand { get; } = new DebuggerViewCommand()
    {
      ID = "rhinocode.debugger.focusView",
      Title = "Focus Tray",
      Description = "Focus debugger tray",
    };
    protected readonly CommandButton m_focusCommandButton;
    protected abstract BaseCommand ToggleViewCommand { get; }
    public DebuggerTrayItem(string header)
    {
      // ToggleViewCommand is abstract yet read here in the base constructor; it works because
      // derived classes set it with a property initializer, which C# runs before the base
      // constructor, whereas one assigned in a derived constructor body would still be null here.
      m_toggleCommandButton = ToggleViewCommand.CreateButton(true);
      m_focusCommandButton = FocusViewCommand.CreateButton(true);
      m_header.LeftTray.InsertToTray(0, m_toggleCommandButton, false);
      m_header.LeftTray.InsertToTray(1, m_focusCommandButton, false);
      m_header.LeftTraysSpacing = RCD.LayoutSpacing;
      m_header.RightTraysSpacing = RCD.LayoutSpacing;
      m_header.LeftTraysPadding = RCD.LayoutPadding;
      m_header.RightTraysPadding = RCD.LayoutPadding;
      View.SelectionChanged += OnTreeSelectionChanged;
      m_container.Content = View;
      HeaderText = header;
      HeaderHeight = RCD.MinHeaderHeight;
      // Seeds the highlight from the collapsed state at construction; OnCollapseChanged keeps it
      // current afterwards.
      ToggleViewCommand.Highlighted = !Collapsed;
      ToggleViewCommand.Executed += OnToggleTrayCommand;
      FocusViewCommand.Executed += OnFocusTrayCommand;
    }
    public virtual void OnDebugStarted(IDebugControls controls)
    {
      View.OnDebugStarted(controls);
    }
    public virtual void OnDebugUpdated(IDebugControls controls)
    {
      View.OnDebugUpdated(controls);
    }
    public virtual void OnDebugStopped(IDebugControls controls)
    {
      View.OnDebugStopped(controls);
    }
    public override void UpdateTheme()
    {
      base.UpdateTheme();
      m_toggleCommandButton.UpdateTheme();
      m_focusCommandButton.UpdateTheme();
      View.UpdateTheme();
      // Set after the view's own theme update, so this field color is the one that stays.
      View.BackgroundColor = ThemeRegistry.ActiveTheme.FieldColor;
    }
    protected virtual void OnTreeSelectionChanged(object sender, EventArgs e)
    {
    }
    protected override void OnCollapseChanged()
    {
      base.OnCollapseChanged();
      // Highlighted mirrors body visibility, so the toggle button shows whether the section is
      // expanded.
      ToggleViewCommand.Highlighted = m_container.Visible;
    }
    protected override void OnFocusedChanged()
    {
      base.OnFocusedChanged();
      FocusViewCommand.Highlighted = Focused;
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        View.SelectionChanged -= OnTreeSelectionChanged;
      }
      base.Dispose(disposing);
    }
  }
}
