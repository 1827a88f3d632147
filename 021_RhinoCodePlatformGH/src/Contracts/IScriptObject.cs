using System.Threading.Tasks;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.GH;

/// <summary> A script object on the node-editor canvas, as its script context drives it. </summary>
public interface IScriptObject : IScriptComponent, IScriptAttribute
{
  /// <summary> The script comes in through a script input parameter. </summary>
  bool HasExternScript { get; set; }
  /// <summary> The script goes out through a script output parameter. </summary>
  bool CaptureScript { get; set; }
  /// <summary> The standard output goes out through an output parameter. </summary>
  bool CaptureOutput { get; set; }
  bool HasScript { get; }
  bool HasErrors { get; }

  bool TryGetCode(out Code code);
  /// <summary> Applies the script's parameters to the object's parameters. </summary>
  void ParamsApply();
  /// <summary> Collects the object's parameters into the script. </summary>
  void ParamsCollect();
  /// <summary> Records the script state under a name (an undo record). </summary>
  void RecordScriptState(string name);

  Task ReBuild();
  Task ReBuild(BuildKind kind);
  Task ReCompute();
  Task ReCompute(BuildKind kind);
  void Expire();
  void ReDraw();
  Eto.Drawing.Rectangle GetBounds();

  void AddError(Diagnosis diagnosis);
  void AddError(BuildContext context, Diagnosis diagnosis);
  void AddError(BuildContext context, Exception exception);

  /// <summary> Marks the document modified when the stored code changed. </summary>
  void Modify();
  void Save();
}
