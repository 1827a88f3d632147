namespace RhinoCodeEditor.Profiler
{
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino.Runtime.Code.Execution.Profiling;
  using Utilities;
  using Resources;
  using System.Text.Json;
  using Rhino.Runtime.Code;
  using System.Collections.Concurrent;
  using Rhino.Runtime.Code.Languages;
  using Panel = Eto.Forms.Panel;
  using Label = Eto.Forms.Label;
  using System.Text.Json.Serialization;

  /// <summary>
  /// Parameterless notification used for profiler events.
  /// </summary>
  internal delegate void RCPEventHandler();
  internal delegate void RCPProfileRequestedHandler(Rhino.Runtime.Code.Code code);

  /// <summary>
  /// Profiler lifecycle, which has no paused state unlike the debugger.
  /// </summary>
  internal enum RCPState
  {
    Started,
    Stopped
  }

  /// <summary>
  /// Specifies the direction to traverse the marks of a graph.
  /// </summary>
  public enum QueryGraphAxisDirection
  {
    /// <summary>
    /// Traverses the graph's axis in a horizontal direction.
    /// </summary>
    Horizontal,
    /// <summary>
    /// Traverses the graph's axis in a vertical direction.
    /// </summary>
    Vertical
  }
}
