/*
 * Expandable expression view item whose children are items of the same result type; it also offers
 * an Expand call.
 */
using Rhino.Runtime.Code;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Debugging;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Extensions;
using KExecution = Rhino.Runtime.Code.Execution;

namespace RhinoCodeEditor.Debugger.Views;

interface IExpressionsViewItem<TResult> : IExpandable<IExpressionsViewItem<TResult>>
{
  void Expand();
}
