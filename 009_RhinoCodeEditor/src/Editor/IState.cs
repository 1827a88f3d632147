using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;

namespace RhinoCodeEditor.Editor;

/// <summary>
/// Per-workspace editor state. Every change is reported as StateScope flags through IStateChange.
/// </summary>
interface IState : IWorkspaceProperty<StateScope, IStateChange>
{
  #region State
  Guid EditorGroup { get; }

  LanguageSpec LanguageSpec { get; }

  EditorState CurrentState { get; }

  bool IsGroupExecuting { get; }

  Task WaitLanguageReadyAsync(ICode icode, LanguageQueryResponder responder);
  /// <summary>
  /// Also hands back the project resolved for the code.
  /// </summary>
  Task WaitLanguageReadyAsync(ICode icode, out IProject project, LanguageQueryResponder responder);
  Task WaitLanguageReadyAsync(IProject project, LanguageQueryResponder responder);
  Task WaitLanguageReadyAsync(LanguageSpec spec, LanguageQueryResponder responder);
  #endregion

  #region Codes
  IStateCode ActiveCode { get; }

  bool HasCode { get; }

  IDebugControls DebugControls { get; }

  DebugPauseOnExceptionPolicy PauseOnExceptionPolicy { get; }

  /// <summary>
  /// Setting the policy raises PauseOnExceptionPolicyChanged; the reset method returns it to its
  /// default.
  /// </summary>
  void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy);
  
  void ResetPauseOnExceptionPolicy();

  IEnumerable<IStateCode> Codes { get; }

  bool ContainsCode(Guid codeId);
  bool ContainsCode(ICode code);
  bool ContainsCode(CodeReference reference);
  bool ContainsCode(Diagnostic diagnostic);

  /// <summary>
  /// Lookups accept an id, a code, a reference or a diagnostic; the ContainsCode overloads above
  /// take the same keys.
  /// </summary>
  IStateCode FindCode(Guid codeId);
  IStateCode FindCode(ICode code);
  IStateCode FindCode(CodeReference reference);
  IStateCode FindCode(Diagnostic diagnostic);

  /// <summary>
  /// Adds a new code to the available currently open codes.
  /// </summary>
  /// <param name="code">The code to add to available codes</param>
  /// <param name="options">The options used for adding the code.</param>
  /// <returns>A state code instance representing the code.</returns>
  IStateCode AddCode(Code code, AddOptions options);

  /// <summary>
  /// Removes all currently open codes, except the current active code.
  /// </summary>
  void RemoveCodes();

  /// <summary>
  /// Removes the specified open codes, if any of the specified codes is the active code then
  /// it is removed.
  /// </summary>
  /// <param name="codeIds">A collection of <see cref="ICode.Id"/>s to be removed.</param>
  void RemoveCodes(IEnumerable<Guid> codeIds);

  bool RemoveCode(Guid codeId);

  /// <summary>
  /// Both indices are passed, so handlers can move the tab from one slot to the other.
  /// </summary>
  void ReorderCode(Guid id, int beforeIdx, int afterIdx);

  void ActivateCode(Guid codeId);

  #endregion

  #region Project

  IStateProject ActiveProject { get; }

  bool HasProject { get; }

  void OpenProject(IProject project);

  void CloseProject();

  #endregion

  #region Browsers
  Panels.BrowsersTray ActiveBrowser { get; set; }

  Panels.ConsoleTray ActiveConsole { get; set; }

  /// <summary>
  /// Each Has flag pairs with the matching Uri property below, and each setter has its own change
  /// flag.
  /// </summary>
  bool HasExplorerDirectory { get; }
  bool HasTemplatesDirectory { get; }
  bool HasTestsDirectory { get; }

  Uri ExplorerDirectory { get; set; }

  Uri TemplatesDirectory { get; set; }

  Uri TestsDirectory { get; set; }

  ExplorerTrayCriteria ActiveExplorerSearchCriteria { get; }

  SearchTrayCriteria ActiveSearchCriteria { get; }

  HelpTrayCriteria ActiveHelpSearchCriteria { get; }

  /// <summary>
  /// Each setter raises its own criteria change flag in StateScope.
  /// </summary>
  void SetExplorerSearchCriteria(ExplorerTrayCriteria criteria);

  void SetSearchCriteria(SearchTrayCriteria criteria);

  void SetHelpSearchCriteria(HelpTrayCriteria criteria);

  void ResetTestResults();
  #endregion

  #region Debugging
  /// <summary>
  /// Changes raise ActiveReferenceChanged and ActiveExecFrameChanged respectively.
  /// </summary>
  CodeReference ActiveReference { get; set; }

  ExecFrame ActiveExecFrame { get; set; }

  bool ShowPrivateScopeVariables { get; set; }

  bool ShowContextLocks { get; set; }
  #endregion

  #region Preview
  ICode PreviewCode { get; }
  
  bool HasPreview { get; }

  /// <summary>
  /// The delay is passed through with the code to open in preview.
  /// </summary>
  Task OpenCodePreview(ICode code, int delay);
  
  void OpenPreview(ICode code);
  
  void ClosePreview();
  #endregion

  #region Notification
  /// <summary>
  /// Gets the top notification currently displayed in the notification tray.
  /// </summary>
  Notification ActiveNotification { get; set; }

  bool HasNotification { get; }

  void DismissNotification();
  #endregion

  #region Sharing

  bool HasSharedWorkspace { get; }
  #endregion

  #region Actions
  bool HasRecentCodes { get; }

  IEnumerable<RecentCode> GetRecentCodes();

  void ResetRecentCodes();
  #endregion

  /// <summary>
  /// Triggers a state refresh, where any subscriber will receive a <see cref="IStateChange"/> event.
  /// </summary>
  void Refresh();

  /// <summary>
  /// Raises the given flags directly without changing any property.
  /// </summary>
  void Trigger(StateScope scope);

  #region Action Triggers

  #region Restore

  /// <summary>
  /// Begin and End calls come in pairs; the overloads that take an IStateCode name a specific code.
  /// </summary>
  void TriggerBeginRestore();

  void TriggerBeginRestore(IStateCode stateCode);

  void TriggerEndRestore();

  void TriggerEndRestore(IStateCode stateCode);

  #endregion

  #region Execute

  /// <summary>
  /// Takes an EditorState, so one trigger covers playing, debugging and profiling.
  /// </summary>
  void TriggerBeginExecute(EditorState state);

  void TriggerBeginExecute(EditorState state, IStateCode stateCode);

  void TriggerEndExecute();

  void TriggerEndExecute(IStateCode stateCode);

  #endregion

  #region End Debug

  /// <summary>
  /// Triggers the end of a debug session.
  /// </summary>
  void TriggerEndDebug();

  #endregion

  #endregion
}
