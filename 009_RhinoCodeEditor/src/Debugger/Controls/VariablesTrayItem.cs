/*
 * Variables section of the debugger tray: a DebuggerTrayItem hosting a VariablesView, with its own
 * toggle command created inline so the base constructor can use it.
 */
using RhinoCodeEditor.Commands;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Controls
{
  class VariablesTrayItem : DebuggerTrayItem<Views.VariablesView>
  {
    protected override BaseCommand ToggleViewCommand { get; } = new DebuggerViewCommand()
    {
      ID = "rhinocode.debugger.toggleVariablesView",
      Title = Localization.LocalizeString("Toggle Variables Tray", 369),
      Description = Localization.LocalizeString("Collapse or expand variables tray", 370),
    };
    public VariablesTrayItem() : base(Localization.LocalizeString("Variables", 371)) { }
  }
}
