/*
 * Records what changed in one editor state update as StateScope bit flags, split across three
 * objects. StateChange holds editor-wide flags and the lists of opened and closed codes, and owns
 * one StateCodeChange for code-level flags and one StateProjectChange for project-level flags.
 * Each boolean property is a view of one bit: setting it true ORs the bit in, and setting it false
 * masks it out. RCEState fills these in before each Trigger. Reset clears all three and disposes
 * the codes queued as removed, so a pending change has to be read before it is reset.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Projects;
using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor
{
	partial class RCEState
	{
		/// <summary>
		/// The Scope consumers see is the union of this object's own bits and the bits of its
		/// nested code and project changes, so a code-level flag also shows up here.
		/// </summary>
		private sealed class StateChange : PropertyChange<StateScope>, IStateChange
		{
			private StateScope _scope;
			
			public override StateScope Scope
			{
				// Compound assignments such as Scope |= X read this merged getter and write the
				// result into _scope, so any code or project bits set at that moment are copied
				// into _scope and stay there until Reset.
				get => _scope | _codeChange.Scope | _projectChange.Scope;
				protected set => _scope = value;
			}

			public bool StateChanged
			{
				// RCEState.CurrentState assigns this on every state write, true only when the new
				// EditorState differs, so writing the same state again clears an earlier pending
				// flag.
				get => Scope.HasFlag(StateScope.CurrentStateChange);
				set
				{
					if (value)
						Scope |= StateScope.CurrentStateChange;
					else
						Scope &= ~StateScope.CurrentStateChange;
				}
			}

			public bool ActiveNotificationChanged
			{
				// Set by SetActiveNotification only when the new notification is not equal to the
				// current one.
				get => Scope.HasFlag(StateScope.ActiveNotificationChange);
				set
				{
					if (value)
						Scope |= StateScope.ActiveNotificationChange;
					else
						Scope &= ~StateScope.ActiveNotificationChange;
				}
			}

			public bool ActiveCodeChanged
			{
				// Often assigned the bool result of SetActiveCode, so writing false can clear a
				// true value set earlier in the same update.
				get => Scope.HasFlag(StateScope.ActiveCodeChange);
				set
				{
					if (value)
						Scope |= StateScope.ActiveCodeChange;
					else
						Scope &= ~StateScope.ActiveCodeChange;
				}
			}
			
			public bool ActiveProjectChanged
			{
				// Raised by the constructor when the workspace project reopens, and by OpenProject
				// and CloseProject.
				get => Scope.HasFlag(StateScope.ActiveProjectChange);
				set
				{
					if (value)
						Scope |= StateScope.ActiveProjectChange;
					else
						Scope &= ~StateScope.ActiveProjectChange;
				}
			}

			public bool ActiveBrowserChanged
			{
				// Set by the ActiveBrowser setter and once by the constructor.
				get => Scope.HasFlag(StateScope.ActiveBrowserChanged);
				set
				{
					if (value)
						Scope |= StateScope.ActiveBrowserChanged;
					else
						Scope &= ~StateScope.ActiveBrowserChanged;
				}
			}

			public bool SearchCriteriaChanged
			{
				// Paired with CodeChange.SearchReset, which SetSearchCriteria writes on every
				// call.
				get => Scope.HasFlag(StateScope.SearchCriteriaChanged);
				set
				{
					if (value)
						Scope |= StateScope.SearchCriteriaChanged;
					else
						Scope &= ~StateScope.SearchCriteriaChanged;
				}
			}

			public bool HelpSearchCriteriaChanged
			{
				get => Scope.HasFlag(StateScope.HelpSearchCriteriaChanged);
				set
				{
					if (value)
						Scope |= StateScope.HelpSearchCriteriaChanged;
					else
						Scope &= ~StateScope.HelpSearchCriteriaChanged;
				}
			}

			public bool ExplorerSearchCriteriaChanged
			{
				get => Scope.HasFlag(StateScope.ExplorerSearchCriteriaChanged);
				set
				{
					if (value)
						Scope |= StateScope.ExplorerSearchCriteriaChanged;
					else
						Scope &= ~StateScope.ExplorerSearchCriteriaChanged;
				}
			}
			
			public bool ExplorerDirectoryChanged
			{
				// The explorer, templates and tests directory flags are all set by the
				// constructor, and each is also set by its own directory setter.
				get => Scope.HasFlag(StateScope.ExplorerDirectoryChanged);
				set
				{
					if (value)
						Scope |= StateScope.ExplorerDirectoryChanged;
					else
						Scope &= ~StateScope.ExplorerDirectoryChanged;
				}
			}
			
			public bool TemplatesDirectoryChanged
			{
				get => Scope.HasFlag(StateScope.TemplatesDirectoryChanged);
				set
				{
					if (value)
						Scope |= StateScope.TemplatesDirectoryChanged;
					else
						Scope &= ~StateScope.TemplatesDirectoryChanged;
				}
			}

			public bool TestsDirectoryChanged
			{
				get => Scope.HasFlag(StateScope.TestsDirectoryChanged);
				set
				{
					if (value)
						Scope |= StateScope.TestsDirectoryChanged;
					else
						Scope &= ~StateScope.TestsDirectoryChanged;
				}
			}

			public bool ActiveConsoleChanged
			{
				get => Scope.HasFlag(StateScope.ActiveConsoleChanged);
				set
				{
					if (value)
						Scope |= StateScope.ActiveConsoleChanged;
					else
						Scope &= ~StateScope.ActiveConsoleChanged;
				}
			}

			public bool ActiveReferenceChanged
			{
				// Set by the ActiveReference setter on every write, even when the reference is
				// unchanged.
				get => Scope.HasFlag(StateScope.ActiveReferenceChanged);
				set
				{
					if (value)
						Scope |= StateScope.ActiveReferenceChanged;
					else
						Scope &= ~StateScope.ActiveReferenceChanged;
				}
			}

			public bool ActiveExecFrameChanged
			{
				// Set by the ActiveExecFrame setter on every write.
				get => Scope.HasFlag(StateScope.ActiveExecFrameChanged);
				set
				{
					if (value)
						Scope |= StateScope.ActiveExecFrameChanged;
					else
						Scope &= ~StateScope.ActiveExecFrameChanged;
				}
			}

			public bool DebuggerViewChanged
			{
				// Shared by ShowPrivateScopeVariables and ShowContextLocks; the latter sets it
				// only when the value actually changes.
				get => Scope.HasFlag(StateScope.DebuggerViewChanged);
				set
				{
					if (value)
						Scope |= StateScope.DebuggerViewChanged;
					else
						Scope &= ~StateScope.DebuggerViewChanged;
				}
			}

			public bool PreviewChanged
			{
				// Set by SetPreviewCode on each accepted or null write, and by ClearPreviewCode
				// only when a preview existed.
				get => Scope.HasFlag(StateScope.PreviewChanged);
				set
				{
					if (value)
						Scope |= StateScope.PreviewChanged;
					else
						Scope &= ~StateScope.PreviewChanged;
				}
			}

			public bool LanguageSpecChanged
			{
				// Only the constructor sets this, since LanguageSpec is fixed after construction.
				get => Scope.HasFlag(StateScope.LanguageSpecChanged);
				set
				{
					if (value)
						Scope |= StateScope.LanguageSpecChanged;
					else
						Scope &= ~StateScope.LanguageSpecChanged;
				}
			}

			public bool PauseOnExceptionPolicyChanged
			{
				// Set after the shared DebugControls policy is changed or reset.
				get => Scope.HasFlag(StateScope.PauseOnExceptionPolicyChanged);
				set
				{
					if (value)
						Scope |= StateScope.PauseOnExceptionPolicyChanged;
					else
						Scope &= ~StateScope.PauseOnExceptionPolicyChanged;
				}
			}

			public bool OpenCodesChanged
			{
				// Also set implicitly by AddCode, AddCodes and RemoveCode below.
				get => Scope.HasFlag(StateScope.OpenCodesChanged);
				set
				{
					if (value)
						Scope |= StateScope.OpenCodesChanged;
					else
						Scope &= ~StateScope.OpenCodesChanged;
				}
			}
			
			public bool BrowserSelectionChanged
			{
				get => Scope.HasFlag(StateScope.BrowserSelectionChanged);
				set
				{
					if (value)
						Scope |= StateScope.BrowserSelectionChanged;
					else
						Scope &= ~StateScope.BrowserSelectionChanged;
				}
			}

			public bool WorkspaceChanged
			{
				get => Scope.HasFlag(StateScope.WorkspaceChanged);
				set
				{
					if (value)
						Scope |= StateScope.WorkspaceChanged;
					else
						Scope &= ~StateScope.WorkspaceChanged;
				}
			}

			public bool TestResultsChanged
			{
				get => Scope.HasFlag(StateScope.TestResultsChanged);
				set
				{
					if (value)
						Scope |= StateScope.TestResultsChanged;
					else
						Scope &= ~StateScope.TestResultsChanged;
				}
			}
			
			public bool TestResultsReset
			{
				// Raised by RCEState.ResetTestResults, separately from TestResultsChanged.
				get => Scope.HasFlag(StateScope.TestResultsReset);
				set
				{
					if (value)
						Scope |= StateScope.TestResultsReset;
					else
						Scope &= ~StateScope.TestResultsReset;
				}
			}
			
			public bool ActionsChanged
			{
				get => Scope.HasFlag(StateScope.ActionsChanged);
				set
				{
					if (value)
						Scope |= StateScope.ActionsChanged;
					else
						Scope &= ~StateScope.ActionsChanged;
				}
			}

			public bool LanguagesReadyChanged
			{
				// Set after WaitLanguageReadyAsync finishes waiting for a language spec.
				get => Scope.HasFlag(StateScope.LanguagesReadyChanged);
				set
				{
					if (value)
						Scope |= StateScope.LanguagesReadyChanged;
					else
						Scope &= ~StateScope.LanguagesReadyChanged;
				}
			}

			public bool RhinoCodeSettingsChanged
			{
				get => Scope.HasFlag(StateScope.RhinoCodeSettingsChanged);
				set
				{
					if (value)
						Scope |= StateScope.RhinoCodeSettingsChanged;
					else
						Scope &= ~StateScope.RhinoCodeSettingsChanged;
				}
			}

			/// <summary>
			/// Codes opened since the last Reset, in the order they were queued.
			/// </summary>
			private readonly List<StateCode> _addedCodes = new List<StateCode>();
			/// <summary>
			/// Codes closed since the last Reset. They stay undisposed until Reset disposes them,
			/// so they can still be read while the update is delivered.
			/// </summary>
			private readonly List<StateCode> _removedCodes = new List<StateCode>();
			/// <summary>
			/// Single nested change objects, reused across updates and cleared by Reset rather than
			/// replaced.
			/// </summary>
			private readonly StateCodeChange _codeChange = new StateCodeChange();
			private readonly StateProjectChange _projectChange = new StateProjectChange();

			public IStateCodeChange Code => _codeChange;

			public IStateProjectChange Project => _projectChange;

			/// <summary>
			/// AsEnumerable returns the underlying list itself, not a snapshot, so enumeration
			/// reflects later AddCode calls.
			/// </summary>
			public IEnumerable<IStateCode> AddedCodes => _addedCodes.AsEnumerable();

			public IEnumerable<IStateCode> RemovedCodes => _removedCodes.AsEnumerable();

			/// <summary>
			/// True when the active code or the open set changed, or when any code-level bit is
			/// set. For example, CodeTextChange on its own after a keystroke is enough.
			/// </summary>
			public bool AnyCodeChanges() => ActiveCodeChanged || OpenCodesChanged || CodeChange.AnyChanges();

			public bool AnyProjectChanges() => ActiveProjectChanged || ProjectChange.AnyChanges();

			/// <summary>
			/// Concrete accessors RCEState uses to write code and project flags; Code and Project
			/// expose the same objects through interfaces.
			/// </summary>
			public StateCodeChange CodeChange => _codeChange;
			public StateProjectChange ProjectChange => _projectChange;

			/// <summary>
			/// Each add or remove also marks OpenCodesChanged; AddCodes does so even when given an
			/// empty sequence.
			/// </summary>
			public void AddCode(StateCode code)
			{
				_addedCodes.Add(code);
				OpenCodesChanged = true;
			}

			public void AddCodes(IEnumerable<StateCode> codes)
			{
				_addedCodes.AddRange(codes);
				OpenCodesChanged = true;
			}

			public void RemoveCode(StateCode code)
			{
				_removedCodes.Add(code);
				OpenCodesChanged = true;
			}

			/// <summary>
			/// Only ORs bits in; clearing needs a property setter or Reset.
			/// </summary>
			public override void SetScope(StateScope scope)
			{
				Scope |= scope;
			}

			/// <summary>
			/// Clears its own bits first, then the nested changes, then the lists. Removed codes
			/// are disposed here, which unsubscribes them from their Code and nulls their reference
			/// to RCEState.
			/// </summary>
			public override void Reset()
			{
				base.Reset();
				
				_scope = StateScope.None;

				_codeChange.Reset();
				_projectChange.Reset();

				_addedCodes.Clear();

				_removedCodes.ForEach(rc => rc.Dispose());
				_removedCodes.Clear();
			}
		}

		/// <summary>
		/// Code-level part of a change, tagged with the Id of the code it concerns. Set overwrites
		/// that Id, so when two codes report in one update only the last one is identified, while
		/// the bits of both remain.
		/// </summary>
		private sealed class StateCodeChange : PropertyChange<StateScope>, IStateCodeChange
		{
			private DebuggerStateChange _debugger;
			private ProfilerStateChange _profiler;

			public bool ReadonlyChanged
			{
				get => Scope.HasFlag(StateScope.CodeReadonlyChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeReadonlyChange;
					else
						Scope &= ~StateScope.CodeReadonlyChange;
				}
			}

			public bool LockChanged
			{
				get => Scope.HasFlag(StateScope.CodeLockChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeLockChange;
					else
						Scope &= ~StateScope.CodeLockChange;
				}
			}
			
			public bool TextChanged
			{
				get => Scope.HasFlag(StateScope.CodeTextChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeTextChange;
					else
						Scope &= ~StateScope.CodeTextChange;
				}
			}

			public bool DiagnosticsChanged
			{
				get => Scope.HasFlag(StateScope.CodeDiagnosticsChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeDiagnosticsChange;
					else
						Scope &= ~StateScope.CodeDiagnosticsChange;
				}
			}

			public bool DiagnosticsReset
			{
				get => Scope.HasFlag(StateScope.CodeDiagnosticsReset);
				set
				{
					if (value)
						Scope |= StateScope.CodeDiagnosticsReset;
					else
						Scope &= ~StateScope.CodeDiagnosticsReset;
				}
			}

			public bool SearchReset
			{
				get => Scope.HasFlag(StateScope.CodeSearchReset);
				set
				{
					if (value)
						Scope |= StateScope.CodeSearchReset;
					else
						Scope &= ~StateScope.CodeSearchReset;
				}
			}

			public bool StorageChanged
			{
				get => Scope.HasFlag(StateScope.CodeStorageChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeStorageChange;
					else
						Scope &= ~StateScope.CodeStorageChange;
				}
			}
			
			public bool ParamsChanged
			{
				get => Scope.HasFlag(StateScope.CodeParamsChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeParamsChange;
					else
						Scope &= ~StateScope.CodeParamsChange;
				}
			}
			
			public bool EnvironChanged
			{
				get => Scope.HasFlag(StateScope.CodeEnvironChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeEnvironChange;
					else
						Scope &= ~StateScope.CodeEnvironChange;
				}
			}
			
			public bool DependentsChanged
			{
				get => Scope.HasFlag(StateScope.CodeDependentsChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeDependentsChange;
					else
						Scope &= ~StateScope.CodeDependentsChange;
				}
			}

			/// <summary>
			/// Setting any value, including NoChange, raises CodeDebuggerChange.
			/// </summary>
			public DebuggerStateChange DebuggerChange
			{
				get => _debugger;
				set
				{
					_debugger = value;
					Scope |= StateScope.CodeDebuggerChange;
				}
			}

			public bool DebuggerBreakpointsChanged
			{
				get => Scope.HasFlag(StateScope.CodeDebuggerBreakpointsChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeDebuggerBreakpointsChange;
					else
						Scope &= ~StateScope.CodeDebuggerBreakpointsChange;
				}
			}

			public bool DebuggerExpressionsChanged
			{
				get => Scope.HasFlag(StateScope.CodeDebuggerExpressionsChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeDebuggerExpressionsChange;
					else
						Scope &= ~StateScope.CodeDebuggerExpressionsChange;
				}
			}

			public bool DebuggerLockedContextsChange
			{
				get => Scope.HasFlag(StateScope.CodeDebuggerLockedContextsChange);
				set
				{
					if (value)
						Scope |= StateScope.CodeDebuggerLockedContextsChange;
					else
						Scope &= ~StateScope.CodeDebuggerLockedContextsChange;
				}
			}

			/// <summary>
			/// Carries the paused frame for a Paused debugger change; writing it raises no flag.
			/// </summary>
			public Rhino.Runtime.Code.Execution.ExecFrame DebuggerFrame { get; set; } = Rhino.Runtime.Code.Execution.ExecFrame.Empty;

			public ProfilerStateChange ProfilerChange
			{
				get => _profiler;
				set
				{
					_profiler = value;
					Scope |= StateScope.CodeProfilerChange;
				}
			}

			/// <summary>
			/// Any bit counts as a change, including one raised by assigning NoChange to
			/// DebuggerChange or ProfilerChange.
			/// </summary>
			public bool AnyChanges() => Scope != StateScope.None;

			public override StateScope Scope { get; protected set; }

			/// <summary>
			/// Only records the code's Id; the caller sets the flags separately.
			/// </summary>
			public void Set(Rhino.Runtime.Code.ICode code)
			{
				Id = code.Id;
			}

			public override void SetScope(StateScope scope)
			{
				Scope |= scope;
			}

			/// <summary>
			/// Scope is cleared last because assigning NoChange to DebuggerChange and
			/// ProfilerChange raises their bits again.
			/// </summary>
			public override void Reset()
			{
				base.Reset();
				DebuggerChange = DebuggerStateChange.NoChange;
				DebuggerFrame = Rhino.Runtime.Code.Execution.ExecFrame.Empty;
				ProfilerChange = ProfilerStateChange.NoChange;
				Scope = StateScope.None;
			}
		}

		/// <summary>
		/// Project-level part of a change, tagged through Set with the Id of the project it
		/// concerns.
		/// </summary>
		private sealed class StateProjectChange : PropertyChange<StateScope>, IStateProjectChange
		{
			public bool ProjectChanged
			{
				// HasFlag with the composite AnyProject is true only when all of its bits are set,
				// and setting true raises all of them. Setting false keeps only the bits in
				// AnyCodeChange or AnyEditor.
				get => Scope.HasFlag(StateScope.AnyProject);
				set
				{
					if (value)
						Scope |= StateScope.AnyProject;
					else
						Scope &= StateScope.AnyCodeChange | StateScope.AnyEditor;
				}
			}

			public bool ProjectLibrariesChanged
			{
				get => Scope.HasFlag(StateScope.ProjectLibrariesChange);
				set
				{
					if (value)
						Scope |= StateScope.ProjectLibrariesChange;
					else
						Scope &= ~StateScope.ProjectLibrariesChange;
				}
			}

			public bool ProjectResourcesChanged
			{
				get => Scope.HasFlag(StateScope.ProjectResourcesChange);
				set
				{
					if (value)
						Scope |= StateScope.ProjectResourcesChange;
					else
						Scope &= ~StateScope.ProjectResourcesChange;
				}
			}

			public bool ProjectStorageChanged
			{
				get => Scope.HasFlag(StateScope.ProjectStorageChange);
				set
				{
					if (value)
						Scope |= StateScope.ProjectStorageChange;
					else
						Scope &= ~StateScope.ProjectStorageChange;
				}
			}

			public bool ProjectReadOnlyChange
			{
				get => Scope.HasFlag(StateScope.ProjectReadOnlyChange);
				set
				{
					if (value)
						Scope |= StateScope.ProjectReadOnlyChange;
					else
						Scope &= ~StateScope.ProjectReadOnlyChange;
				}
			}

			/// <summary>
			/// True while any project bit is set.
			/// </summary>
			public bool AnyChanges() => Scope != StateScope.None;

			public override StateScope Scope { get; protected set; }

			/// <summary>
			/// Records only the project's Id.
			/// </summary>
			public void Set(IProject project)
			{
				Id = project.Id;
			}

			public override void SetScope(StateScope scope)
			{
				Scope |= scope;
			}
		}
	}
}
