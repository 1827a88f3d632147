/*
 * Lists each variable of a frame as name, value type name and value text, writing null for both
 * when the value is null. It refreshes from the current frame on each debug update.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;

namespace RhinoCodeEditor.Debugger.Views;

/// <summary>
/// The variables a frame sees: name, value and type.
/// </summary>
class VariablesView : DebuggerView
{
    public VariablesView() : base("Name", "Type", "Value") { }

    public void ShowFrame(IDebugControls controls, ExecFrame frame)
    {
        ShowRows(frame.Variables.Select(v => new TreeGridItem(v.Name, v.Value?.GetType().Name ?? "null", v.Value?.ToString() ?? "null")));
    }

    public override void OnDebugUpdated(IDebugControls controls) => ShowFrame(controls, controls.Results.CurrentThread.CurrentFrame);
}
