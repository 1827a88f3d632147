/*
 * Callback that receives the control list item that was selected.
 */
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Controls;

delegate void ControlListItemSelected(ControlListItem item);
