/*
 * Breakpoints section of the debugger tray: a DebuggerTrayItem hosting a BreakpointsView, with
 * buttons for adding a function breakpoint, toggling breakpoints and clearing them added to its
 * header's right tray. The buttons are created from command instances found with RCD.Find, and
 * UpdateTheme restyles each of them after the base header and view.
 */
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Commands;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Controls
{
  class BreakpointsTrayItem : DebuggerTrayItem<Views.BreakpointsView>
  {
    readonly CommandButton _newFuncBreakpointButton;
    readonly CommandButton _toggleBreakpointsButton;
    readonly CommandButton _clearBreakpointsButton;
    /// <summary>
    /// Set with a property initializer so it already exists when the base constructor reads it to
    /// build the toggle button.
    /// </summary>
    protected override BaseCommand ToggleViewCommand { get; } = new DebuggerViewCommand()
    {
      ID = "rhinocode.debugger.toggleBreakpointsView",
      Title = Localization.LocalizeString("Toggle Breakpoints Tray", 363),
      Description = Localization.LocalizeString("Collapse or expand breakpoints tray", 364),
    };
    public BreakpointsTrayItem() : base(Localization.LocalizeString("Breakpoints", 365))
    {
      // The three buttons are added to the right tray in this order: add, toggle, clear.
      _newFuncBreakpointButton = RCD.Find<AddFunctionBreakpointCommand>().CreateButton(true);
      m_header.RightTray.AddToTray(_newFuncBreakpointButton, false);
      _toggleBreakpointsButton = RCD.Find<ToggleBreakpointsCommand>().CreateButton(true);
      m_header.RightTray.AddToTray(_toggleBreakpointsButton, false);
      _clearBreakpointsButton = RCD.Find<ClearBreakpointsCommand>().CreateButton(true);
      m_header.RightTray.AddToTray(_clearBreakpointsButton, false);
    }
    public override void UpdateTheme()
    {
      base.UpdateTheme();
      _newFuncBreakpointButton.UpdateTheme();
      _toggleBreakpointsButton.UpdateTheme();
      _clearBreakpointsButton.UpdateTheme();
    }
  }
}
