using Rhino.Runtime.Code.Execution.Profiling.Queries;

using Ed = Eto.Drawing;
using Ef = Eto.Forms;

namespace RhinoCodeEditor.Profiler.Views
{
  /// <summary>
  /// The associated <see cref="QueryView{TQuery}"/> for the
  /// <see cref="CodeDurationQuery"/> query.
  /// </summary>
  class CodeDurationQueryView : QueryGraph<CodeDurationQuery>
  {
    /// <summary>
    /// Draws the duration data on top of the canvas that QueryGraph.Render has already painted.
    /// </summary>
    protected override void DrawGraph(Ed.Graphics graphics)
    {
    }
  }
}
