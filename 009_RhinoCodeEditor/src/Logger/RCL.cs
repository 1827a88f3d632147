/*
 * Declares a form with a nested log-console command type.
 */
using RhinoCodeEditor.Forms;

namespace RhinoCodeEditor.Logger
{
  internal class RCL : BaseForm
  {
    private class LogConsoleCommand : RhinoCodeEditor.Commands.BaseCommand
    {
    }
  }
}
