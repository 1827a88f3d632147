using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;

namespace RhinoCodeEditor.Debugger.Views;

interface IExpressionView : IDebuggerView
{
  /// <summary>
  /// Displays the scope variables in the specified code.
  /// </summary>
  void View(Code code, bool includePrivateScope);
  /// <summary>
  /// Shows the variables of a chosen stack frame instead of the code's current scope.
  /// </summary>
  void ViewFrame(Code code, IDebugControls controls, ExecFrame frame);
  void ToggleExpanded(bool expanded);
}
