/*
 * Watch section of the debugger tray: a DebuggerTrayItem hosting a VariableWatchView, with an
 * add-expression button taken from AddWatchExpressionCommand in its header's right tray and
 * restyled in UpdateTheme.
 */
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Commands;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Controls
{
  class VariablesWatchTrayItem : DebuggerTrayItem<Views.VariableWatchView>
  {
    readonly CommandButton _addExpressionButton;
    protected override BaseCommand ToggleViewCommand { get; } = new DebuggerViewCommand()
    {
      ID = "rhinocode.debugger.toggleVariableWatchView",
      Title = Localization.LocalizeString("Toggle Watch Tray", 372),
      Description = Localization.LocalizeString("Collapse or expand watch tray", 373),
    };
    public VariablesWatchTrayItem() : base(Localization.LocalizeString("Watch", 374))
    {
      // Added after the base constructor has filled the left tray, so it sits on the right side of
      // the header.
      _addExpressionButton = RCD.Find<AddWatchExpressionCommand>().CreateButton(true);
      m_header.RightTray.AddToTray(_addExpressionButton, false);
    }
    public override void UpdateTheme()
    {
      base.UpdateTheme();
      _addExpressionButton.UpdateTheme();
    }
  }
}
