using Rhino.Runtime.Code.Execution.Profiling.Queries;

using Ed = Eto.Drawing;

namespace RhinoCodeEditor.Profiler.Views
{
  /// <summary>
  /// The associated <see cref="RhinoCodeEditor.Profiler.QueryView{TQuery}"/> for the
  /// <see cref="CodeCoverageQuery"/> query.
  /// </summary>
  class CodeCoverageQueryView : QueryGraph<CodeCoverageQuery>
  {
    /// <summary>
    /// Draws the coverage data on top of the canvas that QueryGraph.Render has already painted.
    /// </summary>
    protected override void DrawGraph(Ed.Graphics graphics)
    {
    }
  }
}
