/*
 * Parameterless handler type raised when the watched expressions change.
 */
namespace RhinoCodeEditor.Debugger.Views;

delegate void VariableWatchViewExpressionsChanged();
