using System.Text.Json.Serialization;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Editor;

/// <summary>
/// Options are kept per workspace. Changes come through IOptionsChange, whose sub-flags are the
/// EditingOptions, EditorOptions and LayoutOptions bits of OptionsScope.
/// </summary>
interface IOptions : IWorkspaceProperty<OptionsScope, IOptionsChange>
{
  /// <summary>
  /// When <c>true</c> show the explorer side tray.
  /// </summary>
  bool ShowBrowser { get; set; }

  /// <summary>
  /// When <c>true</c> show the bottom console tray.
  /// </summary>
  bool ShowConsole { get; set; }

  /// <summary>
  /// When <c>true</c> show the info control dashboard.
  /// </summary>
  bool ShowDashboard { get; set; }

  /// <summary>
  /// When <c>true</c> show the control dashboard in its compact mode.
  /// </summary>
  bool CompactDashboard { get; set; }

  /// <summary>
  /// When <c>true</c> show the editor tabs in its compact mode. 
  /// </summary>
  bool CompactTabs { get; set; }

  /// <summary>
  /// When <c>true</c> show the explorer side tray in its compact mode.
  /// </summary>
  bool CompactBrowser { get; set; }

  /// <summary>
  /// When <c>true</c> show the bottom console tray in its compact mode.
  /// </summary>
  bool CompactConsole { get; set; }

  /// <summary>
  /// When <c>true</c> automatically opens a file on a well known existing editor
  /// for editing. Otherwise, if <c>false</c>, the file will be loaded inside 
  /// Rhino editor workspace.
  /// </summary>
  bool AutoOpenExternEditors { get; set; }

  /// <summary>
  /// When <c>true</c> minimize Rhino when executing the opened script.
  /// </summary>
  bool MinimizeOnExecute { get; set; }

  /// <summary>
  /// When <c>true</c> automatically creates a new undo record based on the provided
  /// source code of the script. This action is based on the current version of the
  /// record and it might not work with external changes.
  /// </summary>
  bool RecordUndoOnExecute { get; set; }

  /// <summary>
  /// When <c>true</c> capture the output line by line.
  /// </summary>
  bool CaptureOutputLineByLine { get; set; }

  /// <summary>
  /// Gets the maximum number of recent files history to include.
  /// </summary>
  int MaxRecentFiles { get; set; }

  BuildKind GetStreamKind(BuildKind buildKind);

  /// <summary>
  /// Replaced as a whole through the setter.
  /// </summary>
  IEnumerable<BrowserFilter> BrowserFilters { get; set; }

  EditorOptions GetEditorOptions();

  /// <summary>
  /// Per-language variant of the parameterless overload.
  /// </summary>
  EditorOptions GetEditorOptions(LanguageSpec langSpec);

  EditorTheme GetEditorTheme();

  EmbeddedOptions GetEmbeddedOptions();

  /// <summary>
  /// Each Toggle method takes the desired state instead of inverting the current one, so callers
  /// pass the state they want.
  /// </summary>
  void ToggleLineNumbers(bool state);
  void ToggleWhiteSpaces(bool state);
  void ToggleMiniMap(bool state);
  void ToggleDiagnostics(bool state);
  void ToggleFormatting(bool state);
  void ToggleHover(bool state);
  void ToggleCompletion(bool state);
  void ToggleWordBasedComplete(bool state);
  void ToggleNestedComplete(bool state);
  void ToggleSnippetsComplete(bool state);

}
