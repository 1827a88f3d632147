/*
 * One editor state change, described as a flag for each aspect that changed plus nested code and
 * project change details and the lists of codes added and removed. Most flags share their names
 * with StateScope members. AnyCodeChanges and AnyProjectChanges summarise the nested code and
 * project parts.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Editor;

interface IStateChange : IPropertyChange<StateScope>
{
  /// <summary>
  /// Identifies this change.
  /// </summary>
  Guid Id { get; }

  bool StateChanged { get; }

  bool ActiveNotificationChanged { get; }
  
  bool ActiveCodeChanged { get; }

  bool ActiveProjectChanged { get; }

  bool ActiveBrowserChanged { get; }

  bool ExplorerSearchCriteriaChanged { get; }

  bool SearchCriteriaChanged { get; }

  bool HelpSearchCriteriaChanged { get; }

  bool ExplorerDirectoryChanged { get; }

  bool TemplatesDirectoryChanged { get; }

  bool TestsDirectoryChanged { get; }
    
  bool ActiveConsoleChanged { get; }

  bool ActiveReferenceChanged { get; }

  bool ActiveExecFrameChanged { get; }

  bool DebuggerViewChanged { get; }

  bool PreviewChanged { get; }

  bool LanguageSpecChanged { get; }

  bool PauseOnExceptionPolicyChanged { get; }
  
  bool BrowserSelectionChanged { get; }

  /// <summary>
  /// True if the workspace state was changed this usually triggers a project reload at runtime.
  /// </summary> 
  bool WorkspaceChanged { get; }

  bool TestResultsChanged { get; }

  bool TestResultsReset { get; }

  bool ActionsChanged { get; }

  bool LanguagesReadyChanged { get; }

  bool RhinoCodeSettingsChanged { get; }

  /// <summary>
  /// Nested details for the code this change concerns, with its own id and per-code flags.
  /// </summary>
  IStateCodeChange Code { get; }

  /// <summary>
  /// Codes opened by this change; RemovedCodes lists the codes it closed.
  /// </summary>
  IEnumerable<IStateCode> AddedCodes { get; }

  IEnumerable<IStateCode> RemovedCodes { get; }

  /// <summary>
  /// Nested details for the project this change concerns.
  /// </summary>
  IStateProjectChange Project { get; }

  bool AnyCodeChanges();

  bool AnyProjectChanges();
}
