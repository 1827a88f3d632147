/*
 * Keeps its own list of watch expressions, one row each, and re-evaluates all of them against the
 * kept frame whenever the list or the frame changes. Evaluation only matches the trimmed
 * expression against the variable names of the frame. A watch of x therefore shows the value of x,
 * while x + 1 shows not available.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;

namespace RhinoCodeEditor.Debugger.Views;

/// <summary>
/// Watch expressions and their values in a frame. An expression names a variable the frame sees;
/// one the frame does not see shows as not available.
/// </summary>
class VariableWatchView : DebuggerView
{
    private const string NotAvailable = "<not available>";
    private readonly List<string> _expressions = new List<string>();
    private ExecFrame _frame = ExecFrame.Empty;

    public event VariableWatchViewExpressionsChanged ExpressionsChanged;

    public VariableWatchView() : base("Expression", "Value")
    {
        m_grid.CellEdited += OnCellEdited;
    }

    /// <summary>
    /// Adds an empty expression row to type the expression into.
    /// </summary>
    public void AddWatchExpression()
    {
        _expressions.Add(string.Empty);
        // The expression column becomes editable once a row has been added this way.
        m_grid.Columns[0].Editable = true;
        ShowExpressions();
    }

    public void SetExpressions(IDebugControls controls)
    {
        _expressions.Clear();
        _expressions.AddRange(controls.Expressions.Expressions);
        ShowExpressions();
    }

    /// <summary>
    /// Rows left blank are dropped from what callers receive.
    /// </summary>
    public IEnumerable<string> GetExpressions() => _expressions.Where(e => !string.IsNullOrWhiteSpace(e)).ToArray();

    public void ShowFrame(IDebugControls controls, ExecFrame frame)
    {
        _frame = frame ?? ExecFrame.Empty;
        ShowExpressions();
    }

    public override void OnDebugUpdated(IDebugControls controls) => ShowFrame(controls, controls.Results.CurrentThread.CurrentFrame);

    private void ShowExpressions()
    {
        ShowRows(_expressions.Select(e => new TreeGridItem(e, Evaluate(e))));
    }

    private string Evaluate(string expression)
    {
        foreach (var (name, value) in _frame.Variables)
            if (name == expression.Trim())
                return value?.ToString() ?? "null";
        return NotAvailable;
    }

    private void OnCellEdited(object sender, GridViewCellEventArgs e)
    {
        if (e.Row >= 0 && e.Row < _expressions.Count && e.Item is TreeGridItem row)
        {
            // The row index matches the list index because rows are built in list order; a null
            // cell value becomes empty.
            _expressions[e.Row] = row.Values[0] as string ?? string.Empty;
            ShowExpressions();
            ExpressionsChanged?.Invoke();
        }
    }
}
