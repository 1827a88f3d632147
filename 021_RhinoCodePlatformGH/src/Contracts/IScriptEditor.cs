using System.Globalization;
using System.IO;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.GH;

/// <summary> The editing side of a script object: its editor window and the output streams of its runs. </summary>
public interface IScriptEditor
{
  /// <summary> True while an editor is open for the script. </summary>
  bool HasEditor { get; }
  /// <summary> True while an open editor is visible. </summary>
  bool HasVisibleEditor { get; }
  /// <summary> The open editor (null when none is open). </summary>
  RhinoCodeEditor.CodeEditor CodeEditor { get; }
  /// <summary> The host's menu and controls shown in the open editor. </summary>
  RhinoCodeEditor.CodeEditorDashboard Dashboard { get; set; }
  /// <summary> The bounds the editor opens at; equal to <see cref="DefaultBounds"/> when none were kept. </summary>
  Eto.Drawing.Rectangle StartBounds { get; set; }
  /// <summary> The start bounds of an editor that has kept none. </summary>
  Eto.Drawing.Rectangle DefaultBounds { get; }
  /// <summary> The bounds of the open editor. </summary>
  Eto.Drawing.Rectangle GetBounds();
  /// <summary> The screen of the open editor. </summary>
  Screen GetScreen();

  /// <summary> Opens the editor on the script over the window, in the culture (or the default culture). </summary>
  bool BeginEdit(Window window, Script script, CultureInfo culture, CultureInfo defaultCulture);
  /// <summary> Closes the editor, leaving the stored code as it is. </summary>
  bool EndEdit();
  /// <summary> Clears the editor's output. </summary>
  void ClearOutput();
  /// <summary> Shows a compile error of a run context in the editor. </summary>
  void NotifyCompileError(Code code, ContextIdentity contextId, CompileException exception);
  /// <summary> Shows an execute error of a run context in the editor. </summary>
  void NotifyExecuteError(Code code, ContextIdentity contextId, ExecuteException exception);
  /// <summary> The stream standard output of a run of the build kind goes to. </summary>
  Stream GetStandardOutput(BuildKind buildKind);
  /// <summary> The stream standard error of a run of the build kind goes to. </summary>
  Stream GetStandardError(BuildKind buildKind);
}
