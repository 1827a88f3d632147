/*
 * Handler types for the call stack view. One receives the selected thread and frame, the other the
 * context whose lock was toggled.
 */
using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Debugging;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Debugger.Views;

delegate void CallStackViewStackFrameSelectionChanged(ExecThread thread, ExecFrame frame);
delegate void CallStackViewContextLockToggled(ContextIdentity contextId);
