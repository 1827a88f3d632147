/*
 * Bit flags naming what an editor state change touches, packed into 64 bits. The low 32 bits hold
 * editor-wide changes, bits 32 to 47 hold per-code changes and bits 48 to 63 hold project changes.
 * AnyEditor, AnyCode and AnyProject are masks over those three ranges, and the combined
 * AnyCodeChange and AnyProjectChange masks add one editor-wide bit each.
 */
namespace RhinoCodeEditor.Editor;

[Flags]
enum StateScope : ulong
{
  None = 0,
  /// <summary>
  /// All 64 bits are set, so Any, and Editor with it, contains every other member, including the
  /// code and project bits.
  /// </summary>
  Any = 0xFFFFFFFFFFFFFFFF,
  /// <summary>
  /// The editor window ends a pending restore and updates its actions on every change.
  /// </summary>
  Editor = Any,
  /// <summary>
  /// AnyCode with the ActiveCodeChange bit added, 0x0000FFFF00000000 | 0x4, so a switch of active
  /// code also matches this mask.
  /// </summary>
  AnyCodeChange = 0x0000FFFF00000004,
  /// <summary>
  /// AnyProject with the ActiveProjectChange bit added, 0xFFFF000000000000 | 0x40.
  /// </summary>
  AnyProjectChange = 0xFFFF000000000040,
  AnyEditor = 0x00000000FFFFFFFF,
  CurrentStateChange = 0x0000000000000001,
  ActiveNotificationChange = 0x0000000000000002,
  ActiveCodeChange = 0x0000000000000004,
  OpenCodesChanged = 0x0000000000000008,
  WorkspaceChanged = 0x0000000000000010,
  ActionsChanged = 0x0000000000000020,
  ActiveProjectChange = 0x0000000000000040,
  ActiveBrowserChanged = 0x0000000000000080,
  BrowserSelectionChanged = 0x0000000000000100,
  ExplorerDirectoryChanged = 0x0000000000000200,
  TemplatesDirectoryChanged = 0x0000000000000400,
  TestsDirectoryChanged = 0x0000000000000800,
  SearchCriteriaChanged = 0x0000000000001000,
  ExplorerSearchCriteriaChanged = 0x0000000000002000,
  HelpSearchCriteriaChanged = 0x0000000000004000,
  ActiveConsoleChanged = 0x0000000000008000,
  ActiveReferenceChanged = 0x0000000000010000,
  ActiveExecFrameChanged = 0x0000000000020000,
  DebuggerViewChanged = 0x0000000000040000,
  PreviewChanged = 0x0000000000080000,
  LanguageSpecChanged = 0x0000000000100000,
  LanguagesReadyChanged = 0x0000000000200000,
  PauseOnExceptionPolicyChanged = 0x0000000000400000,
  TestResultsChanged = 0x0000000000800000,
  TestResultsReset = 0x0000000001000000,
  /// <summary>
  /// Bit 31, the top of the editor range; bits 25 to 30 have no member.
  /// </summary>
  RhinoCodeSettingsChanged = 0x0000000080000000,
  AnyCode = 0x0000FFFF00000000,
  /// <summary>
  /// Bit 32, the first per-code bit; the code flags run up to bit 46.
  /// </summary>
  CodeReadonlyChange = 0x0000000100000000,
  CodeLockChange = 0x0000000200000000,
  CodeTextChange = 0x0000000400000000,
  CodeDiagnosticsChange = 0x0000000800000000,
  CodeDiagnosticsReset = 0x0000001000000000,
  CodeSearchReset = 0x0000002000000000,
  CodeStorageChange = 0x0000004000000000,
  CodeParamsChange = 0x0000008000000000,
  CodeEnvironChange = 0x0000010000000000,
  CodeDebuggerChange = 0x0000020000000000,
  CodeDebuggerBreakpointsChange = 0x0000040000000000,
  CodeDebuggerExpressionsChange = 0x0000080000000000,
  CodeDebuggerLockedContextsChange = 0x0000100000000000,
  CodeDependentsChange = 0x0000200000000000,
  CodeProfilerChange = 0x0000400000000000,
  AnyProject = 0xFFFF000000000000,
  /// <summary>
  /// Bit 48, the first project bit; the project flags run up to bit 52.
  /// </summary>
  ProjectChange = 0x0001000000000000,
  ProjectLibrariesChange = 0x0002000000000000,
  ProjectResourcesChange = 0x0004000000000000,
  ProjectStorageChange = 0x0008000000000000,
  ProjectReadOnlyChange = 0x0010000000000000
}
