/*
 * Plain BaseCommand subtype used for the debugger tray sections' toggle and focus commands.
 */
using RhinoCodeEditor.Commands;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Controls
{
  class DebuggerViewCommand : BaseCommand
  {
  }
}
