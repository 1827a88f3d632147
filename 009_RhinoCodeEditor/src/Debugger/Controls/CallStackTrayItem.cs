/*
 * Call-stack section of the debugger tray: a DebuggerTrayItem hosting a CallStackView, with its
 * own toggle command created inline so the base constructor can use it.
 */
using RhinoCodeEditor.Commands;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Controls
{
  class CallStackTrayItem : DebuggerTrayItem<Views.CallStackView>
  {
    protected override BaseCommand ToggleViewCommand { get; } = new DebuggerViewCommand()
    {
      ID = "rhinocode.debugger.toggleCallStackView",
      Title = Localization.LocalizeString("Toggle Call Stack Tray", 366),
      Description = Localization.LocalizeString("Collapse or expand call stack tray", 367),
    };
    public CallStackTrayItem() : base(Localization.LocalizeString("Call Stack", 368)) { }
  }
}
