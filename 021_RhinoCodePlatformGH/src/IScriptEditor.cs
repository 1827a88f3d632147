using System.IO;
using Eto.Forms;

namespace RhinoCodePlatform.GH;

/// <summary>
/// This shall be implemented by the <see cref="IScriptObject"/> if it supports script editing and debugging.
/// </summary>
public interface IScriptEditor
{
  /// <summary> Returns the <see cref="IScriptObject"/> instance that is the owner of this edit context. </summary>
  IScriptObject Owner { get; }
  /// <summary> Returns the target of the standard output writer of the <see cref="RhinoCode"/> command pipeline. </summary>
  Stream StandardOutput { get; }
  /// <summary> Returns the target of the error output writer of the <see cref="RhinoCode"/> command pipeline. </summary>
  Stream StandardError { get; }
  /// <summary> Returns the target of the debug output writer of the <see cref="RhinoCode.Debugging"/> command pipeline. </summary>
  Stream DebugStandardOutput { get; }
  /// <summary> Is invoked by the .NET API of Grasshopper. Create the editor, setup parameters, and maybe bind a nice keyboard shortcut. </summary>
  void BeginEdit(Window window, Script script);
  /// <summary> Is invoked by the .NET API of Grasshopper. Dispose the editor leaving stored code untouched. </summary>
  void EndEdit();
  /// <summary> Opens file debugging UI for breakpoint and step debugging. </summary>
  void OpenDebugger();
  /// <summary> Opens execution profiling UI for timings, etc. </summary>
  void OpenProfiler();
}
