/*
 * Holds the full state of one editor window over a workspace: the ordered open codes with one
 * active code, an optional project, a preview, a notification, tray criteria and the EditorState
 * mode. Each mutation writes flags into the shared _change record and then calls Trigger, or
 * TriggerWorkspace when workspace data changed too. UpdateWorkspace copies the project Uri, active
 * index and code snapshots into the workspace state. StateCode and StateProject call the private
 * Trigger* methods when their code or project raises events. EditorState is compared by order,
 * states after EditingCode lock the code list, and runs are reported through RCE's group calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor
{
	internal sealed partial class RCEState : WorkspaceProperty<StateScope, IStateChange>, IState
	{
		private EditorState _state;
		private StateCode _activeCode;
		private StateProject _activeProject;
		private bool _showPrivateScope;
		private bool _isLockingContexts;
		/// <summary>
		/// Pending delayed preview; ClearPreviewCode nulls it to cancel a wait in OpenCodePreview.
		/// </summary>
		private PreviewSource _previewRequest;

		/// <summary>
		/// One change record is reused for every update and never replaced.
		/// </summary>
		private readonly StateChange _change = new StateChange();
		/// <summary>
		/// 500 ms debounce timer: each text edit restarts it, and when it elapses the active code's
		/// diagnostics are reset.
		/// </summary>
		private readonly System.Timers.Timer _codeDiagsResetTimer = new System.Timers.Timer(500);
		/// <summary>
		/// Open codes in tab order; the active code, when set, is one of these.
		/// </summary>
		private readonly List<StateCode> _codeStates = new List<StateCode>();
		private ExplorerTrayCriteria _explorerSearchCriteria = ExplorerTrayCriteria.None;
		private SearchTrayCriteria _criteria = SearchTrayCriteria.None;
		private HelpTrayCriteria _helpCriteria = HelpTrayCriteria.None;
		private CodeReference _activeReference = CodeReference.Empty;
		private ExecFrame _activeFrame = ExecFrame.Empty;
		private Notification _activeNotification = Notification.Empty;

		public Guid EditorGroup { get; }

		public LanguageSpec LanguageSpec { get; }

		public EditorState CurrentState
		{
			get => _state;
			private set
			{
				// Writing the same state still clears a pending StateChanged flag and still
				// auto-dismisses a notification marked AutoDismiss.
				bool changed = _state != value;
				_state = value;
				_change.StateChanged = changed;

				if (_activeNotification is Notification notification && notification.AutoDismiss)
					SetActiveNotification(Notification.Empty);
			}
		}

		public override IStateChange CurrentChange => _change;

		public bool IsGroupExecuting { get; private set; }

		public bool HasSharedWorkspace { get; } = true;

		public RCEState(RCE rce, Workspace workspace) : base(workspace)
		{
			void notifyError(string message)
			{
				// Writes the field directly, so no ActiveNotificationChanged flag is raised for
				// this error.
				_activeNotification = new Notification(message, ControlBoardMessageKind.Error, false);
			}

			_change.StateChanged = true;

			EditorGroup = rce.LaunchOptions.RunGroup;

			LanguageSpec = workspace.State.LanguageSpec;
			// A launch option other than Any overrides the workspace's language spec.
			if (rce.LaunchOptions.LanguageSpec != LanguageSpec.Any)
				LanguageSpec = rce.LaunchOptions.LanguageSpec;
			_change.LanguageSpecChanged = true;

			HasSharedWorkspace = RCE.IsWorkspaceBorrowed(workspace.Id);

			DebugControls = RhinoCode.Platforms.QueryLatest(rce.LaunchOptions.DebugControlsPlatform).CreateDebugControls();

			// The project is reopened before the codes so that AddStateCode can attach each
			// restored code to it.
			Uri projectUri = m_workspace.State.Project;
			if (projectUri is not null)
			{
				IStorage storage = RhinoCode.StorageSites.CreateStorage(projectUri);
				if (storage is not null)
				{
					// Any failure is logged and shown as an error notification, and construction
					// continues without a project.
					try
					{
						IProject project = RhinoCode.ProjectServers.CreateProject(storage);
						if (project is not null)
						{
							_activeProject = new StateProject(this, project);
							_change.ActiveProjectChanged = true;
						}
						else
						{
							RhinoCode.Logger.Error($"Error creating project from uri @ {projectUri}");
							notifyError("Error opening project");
						}
					}
					catch (ProjectServerNotFoundException serverEx)
					{
						RhinoCode.Logger.Error($"Project server missing | {serverEx}");
						notifyError("Error opening project");
					}
					catch (Exception ex)
					{
						RhinoCode.Logger.Error($"Error opening project | {ex}");
						notifyError("Error opening project");
					}
				}
			}

			foreach (Snapshot snapshot in m_workspace.State.Codes)
			{
				// Codes whose language does not match are skipped with a warning; a code that
				// fails to load is logged, and the rest still load.
				if (LanguageSpec.Matches(snapshot.LanguageSpec))
				{
					try
					{
						var stateCode = new StateCode(this, snapshot.CreateCode(DebugControls), false, false);
						AddStateCode(stateCode, false);
					}
					catch (Exception ex)
					{
						RhinoCode.Logger.Error($"Error creating code | {ex}");
						notifyError("Error opening code");
					}
					continue;
				}

				RhinoCode.Logger.Warn($"Code \"{snapshot}\" does not match state language spec.");
			}

			StateCode active = _codeStates.LastOrDefault();
			// Falls back to the last code when the stored index is missing or out of range. For
			// example, with 3 codes an index of 5 or -1 selects the code at index 2.
			int? activeIndex = m_workspace.State.ActiveCodeIndex;
			if (activeIndex.HasValue
					&& activeIndex.Value >= 0
					&& activeIndex.Value <= _codeStates.Count - 1)
				active = _codeStates[activeIndex.Value];

			if (_codeStates.Any())
			{
				SetActiveCode(active);
				_change.ActiveCodeChanged = true;
				_change.AddCodes(_codeStates);
				CurrentState = EditorState.EditingCode;
			}

			_change.ExplorerDirectoryChanged = true;
			_change.TemplatesDirectoryChanged = true;
			_change.TestsDirectoryChanged = true;
			_change.ActiveBrowserChanged = true;

			// Long-lived RCE and platform events are unhooked in Dispose, since they would
			// otherwise keep this instance referenced.
			_codeDiagsResetTimer.Elapsed += OnDelayedEditElapsed;

			RCE.GroupBeginExecute += OnGroupBeginExecute;
			RCE.GroupEndExecute += OnGroupEndExecute;

			RhinoCode.Platforms.Registered += OnPlatformsChanged;
		}

		#region Languages
		public Task WaitLanguageReadyAsync(ICode icode, LanguageQueryResponder responder)
		{
			return WaitLanguageReadyAsync(icode.LanguageSpec, responder);
		}

		/// <summary>
		/// If the code's Uri belongs to a project server and a project can be created, the out
		/// project is set and every language of that project is awaited instead.
		/// </summary>
		public Task WaitLanguageReadyAsync(ICode icode, out IProject project, LanguageQueryResponder responder)
		{
			project = null;

			Uri uri = icode.Uri;
			if (uri is not null
					&& RhinoCode.ProjectServers.HasServerFor(uri)
					&& RhinoCode.ProjectServers.TryCreateProject(uri, out IProject created))
			{
				project = created;
				return WaitLanguageReadyAsync(project, responder);
			}

			return WaitLanguageReadyAsync(icode.LanguageSpec, responder);
		}

		/// <summary>
		/// Waits on all of the project's language specs at once.
		/// </summary>
		public Task WaitLanguageReadyAsync(IProject project, LanguageQueryResponder responder)
		{
			var tasks = new List<Task>();
			foreach (LanguageSpec spec in project.QueryLanguageSpecs())
				tasks.Add(WaitLanguageReadyAsync(spec, responder));

			return Task.WhenAll(tasks);
		}

		public async Task WaitLanguageReadyAsync(LanguageSpec spec, LanguageQueryResponder responder)
		{
			// Only waits when a specific spec has registered languages still awaiting. The state
			// shows Busy during the wait, and the previous state is restored afterwards.
			if (spec != LanguageSpec.Any
					&& RhinoCode.Languages.QueryRegistered().QueryAwaiting(spec).Any())
			{
				EditorState prevState = CurrentState;
				CurrentState = EditorState.Busy;
				Trigger();

				await RhinoCode.Languages.WaitStatusCompleteAsync(spec, responder);

				_change.LanguagesReadyChanged = true;
				CurrentState = prevState;
				Trigger();
			}
		}
		#endregion

		#region Codes
		public IStateCode ActiveCode => _activeCode;

		public bool HasCode => _activeCode is not null;

		public IDebugControls DebugControls { get; }

		public DebugPauseOnExceptionPolicy PauseOnExceptionPolicy => DebugControls.PauseOnExceptionPolicy;

		public void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy)
		{
			DebugControls.SetPauseOnExceptionPolicy(policy);
			_change.PauseOnExceptionPolicyChanged = true;
			Trigger();
		}

		public void ResetPauseOnExceptionPolicy()
		{
			DebugControls.ResetPauseOnExceptionPolicy();
			_change.PauseOnExceptionPolicyChanged = true;
			Trigger();
		}

		/// <summary>
		/// Returns a copy, so callers can enumerate while codes are added or removed.
		/// </summary>
		public IEnumerable<IStateCode> Codes => _codeStates.ToArray();

		public bool ContainsCode(Guid codeId) => _codeStates.Any(c => c.Code.Id == codeId);

		public bool ContainsCode(ICode code) => _codeStates.Any(c => code.Equals(c.Code));

		public bool ContainsCode(CodeReference reference) => _codeStates.Any(c => reference.References(c.Code.Uri));

		public bool ContainsCode(Diagnostic diagnostic) => _codeStates.Any(c => c.Code.Uri == diagnostic.Reference.Uri);

		public IStateCode FindCode(Guid codeId) => _codeStates.FirstOrDefault(c => c.Code.Id == codeId);

		public IStateCode FindCode(ICode code) => _codeStates.FirstOrDefault(c => code.Equals(c.Code));

		public IStateCode FindCode(CodeReference reference) => _codeStates.FirstOrDefault(c => reference.References(c.Code.Uri));

		public IStateCode FindCode(Diagnostic diagnostic) => _codeStates.FirstOrDefault(c => c.Code.Uri == diagnostic.Reference.Uri);

		public IStateCode AddCode(Code code, AddOptions options)
		{
			if (code is null)
				return null;

			if (IsStateLocked())
				return null;

			options ??= AddOptions.Default;

			// Reuses an existing StateCode for the same Code, so adding an open code just
			// activates it. Only a new one clears the preview and is queued as added.
			StateCode stateCode = _codeStates.LastOrDefault(c => c.Code == code);
			if (stateCode is null)
			{
				ClearPreviewCode();

				stateCode = new StateCode(this, code, options.AddAsLocked, options.AddAsReadOnly);
				AddStateCode(stateCode, options.AddAfterActive);
				_change.AddCode(stateCode);
			}

			TrySetEditOrIdleState();
			_change.ActiveCodeChanged = SetActiveCode(stateCode);

			// Only stored codes go into the recent list.
			if (options.AddToRecent && code.HasStorage)
				m_workspace.RecentCodes.Register(code);

			UpdateWorkspace();
			TriggerWorkspace();
			return stateCode;
		}

		public void RemoveCodes()
		{
			RemoveStateCodes(_codeStates.ToArray());
		}

		public void RemoveCodes(IEnumerable<Guid> codeIds)
		{
			RemoveStateCodes(_codeStates.Where(sc => codeIds.Contains(sc.Code.Id)).ToArray());
		}

		public bool RemoveCode(Guid codeId)
		{
			if (IsStateLocked())
				return false;

			if (FindCode(codeId) is StateCode stateCode)
			{
				StateCode active = _activeCode;
				int index = RemoveStateCode(stateCode);
				if (index > -1)
				{
					ClearPreviewCode();

					// When the removed code was active, the previous neighbour is chosen, else the
					// code that moved into its slot. Removing B (index 1) from A, B, C activates
					// A; removing A activates B.
					if (active is not null && active == stateCode)
					{
						if (_codeStates.ElementAtOrDefault(index - 1) is StateCode previous)
							_change.ActiveCodeChanged = SetActiveCode(previous);
						else if (_codeStates.ElementAtOrDefault(index) is StateCode next)
							_change.ActiveCodeChanged = SetActiveCode(next);
					}

					TrySetEditOrIdleState();
					_change.RemoveCode(stateCode);

					// An emptied list leaves no active code.
					if (!_codeStates.Any())
					{
						_activeCode = null;
						_change.ActiveCodeChanged = true;
					}

					UpdateWorkspace();
					TriggerWorkspace();
					return true;
				}
			}

			return false;
		}

		public void ReorderCode(Guid id, int beforeIdx, int afterIdx)
		{
			if (IsStateLocked())
				return;

			StateCode active = _activeCode;
			int index = _codeStates.FindIndex(c => c.Code.Id == id);
			// The move happens only when beforeIdx is the code's current index; otherwise nothing
			// moves, but the preview is still cleared and the workspace saved. SetActiveCode
			// returns false for the unchanged active code, so this write clears ActiveCodeChanged.
			if (index == beforeIdx)
			{
				StateCode moved = _codeStates[beforeIdx];
				_codeStates.RemoveAt(beforeIdx);
				_codeStates.Insert(afterIdx, moved);
				_change.ActiveCodeChanged = SetActiveCode(active);
			}

			ClearPreviewCode();
			UpdateWorkspace();
			TriggerWorkspace();
		}

		public void ActivateCode(Guid codeId)
		{
			// A locked editor, or a request for the code that is already active, only closes the
			// preview.
			if (IsStateLocked())
			{
				ClosePreview();
				return;
			}

			if (ActiveCode is StateCode active && active.Code.Id.Equals(codeId))
			{
				ClosePreview();
				return;
			}

			if (FindCode(codeId) is StateCode stateCode)
			{
				_change.ActiveCodeChanged = SetActiveCode(stateCode);
				// Activating a code also clears the preview.
				SetPreviewCode(null);
				UpdateWorkspace();
				TriggerWorkspace();
			}
		}

		private void RemoveStateCodes(IEnumerable<StateCode> stateCodes)
		{
			if (IsStateLocked())
				return;

			ClearPreviewCode();

			StateCode active = _activeCode;
			foreach (StateCode stateCode in stateCodes)
			{
				if (RemoveStateCode(stateCode) > -1)
					_change.RemoveCode(stateCode);
			}

			// Keeps the previous active code if it survived the removal; otherwise picks the first
			// remaining code, or null.
			if (active is null || _codeStates.IndexOf(active) < 0)
				_activeCode = _codeStates.FirstOrDefault();
			else
				_activeCode = active;

			TrySetEditOrIdleState();
			_change.ActiveCodeChanged = true;
			UpdateWorkspace();
			TriggerWorkspace();
		}

		private int AddStateCode(StateCode stateCode, bool afterActive)
		{
			int index;
			// The code is inserted right after the active code when requested, otherwise appended,
			// and then gets the active project applied.
			if (afterActive && ActiveCode is StateCode active)
			{
				index = _codeStates.IndexOf(active) + 1;
				_codeStates.Insert(index, stateCode);
			}
			else
			{
				index = _codeStates.Count - 1;
				_codeStates.Add(stateCode);
			}

			stateCode.TrySetProject(ActiveProject?.Project);
			return index;
		}

		private int RemoveStateCode(StateCode stateCode)
		{
			int index = _codeStates.IndexOf(stateCode);
			if (index > -1)
			{
				// The project is removed from the code before it leaves the list; -1 means the
				// code was not open.
				stateCode.TryUnSetProject(ActiveProject?.Project);
				_codeStates.RemoveAt(index);
				return index;
			}

			return -1;
		}

		private bool SetActiveCode(CodeReference reference)
		{
			if (FindCode(reference) is StateCode stateCode)
			{
				// A reference to the already active code counts as no change; a hit on another
				// open code activates it and closes the preview.
				if (ActiveCode is StateCode active && active.Code.Id.Equals(stateCode.Code.Id))
					return false;

				_change.ActiveCodeChanged = SetActiveCode(stateCode);
				SetPreviewCode(null);
				return true;
			}

			return false;
		}

		private bool SetActiveCode(StateCode stateCode)
		{
			if (_codeStates.IndexOf(stateCode) > -1)
			{
				// Ids are compared, so a StateCode whose code has the same Id counts as already
				// active; codes not in the list are refused.
				if (_activeCode?.Code is Code active && active.Id == stateCode.Code.Id)
					return false;

				_activeCode = stateCode;
				return true;
			}

			return false;
		}

		private bool IsActiveCode(StateCode stateCode) => ReferenceEquals(ActiveCode, stateCode);

		/// <summary>
		/// Relies on EditorState order: any state ordered after EditingCode blocks changes to the
		/// code list.
		/// </summary>
		private bool IsStateLocked() => CurrentState > EditorState.EditingCode;

		private bool TrySetEditOrIdleState()
		{
			if (CurrentState <= EditorState.EditingCode)
			{
				SetEditOrIdleState();
				return true;
			}

			return false;
		}

		private void SetEditOrIdleState()
		{
			CurrentState = _codeStates.Count > 0 ? EditorState.EditingCode : EditorState.Idling;
		}
		#endregion

		#region Project
		public IStateProject ActiveProject => _activeProject;

		public bool HasProject => ActiveProject is not null;

		public void OpenProject(IProject project)
		{
			// The project is applied to every open code, and if any code took it, diagnostics are
			// reset.
			_activeProject = new StateProject(this, project);
			if (_activeProject.TrySetCodeProjects())
				_change.CodeChange.DiagnosticsReset = true;

			_change.ActiveProjectChanged = true;
			ActiveBrowser = BrowsersTray.Project;
			UpdateWorkspace();
			TriggerWorkspace();
		}

		public void CloseProject()
		{
			if (ActiveProject is StateProject stateProject)
			{
				if (stateProject.TryUnSetCodeProjects())
					_change.CodeChange.DiagnosticsReset = true;

				// Codes are detached before the project's subscriptions are dropped.
				stateProject.Dispose();
			}

			_activeProject = null;
			_change.ActiveProjectChanged = true;
			ActiveBrowser = BrowsersTray.Explorer;
			UpdateWorkspace();
			TriggerWorkspace();
		}
		#endregion

		#region Browsers
		public BrowsersTray ActiveBrowser
		{
			// Browser, console and directory values live in the workspace state, not in fields.
			get => m_workspace.State.BrowserTray;
			set
			{
				_change.ActiveBrowserChanged = true;
				m_workspace.State.BrowserTray = value;
				TriggerWorkspace();
			}
		}

		public ConsoleTray ActiveConsole
		{
			get => m_workspace.State.ConsoleTray.GetValueOrDefault();
			set
			{
				_change.ActiveConsoleChanged = true;
				m_workspace.State.ConsoleTray = value;
				TriggerWorkspace();
			}
		}

		public bool HasExplorerDirectory => ExplorerDirectory is not null;

		public bool HasTemplatesDirectory => TemplatesDirectory is not null;

		public bool HasTestsDirectory => TestsDirectory is not null;

		public Uri ExplorerDirectory
		{
			get => m_workspace.State.ExplorerFolder;
			set
			{
				m_workspace.State.ExplorerFolder = value;
				_change.ExplorerDirectoryChanged = true;
				Trigger();
			}
		}

		public Uri TemplatesDirectory
		{
			get => m_workspace.State.TemplatesFolder;
			set
			{
				m_workspace.State.TemplatesFolder = value;
				_change.TemplatesDirectoryChanged = true;
				Trigger();
			}
		}

		public Uri TestsDirectory
		{
			get => m_workspace.State.ExamplesFolder;
			set
			{
				m_workspace.State.ExamplesFolder = value;
				_change.TestsDirectoryChanged = true;
				Trigger();
			}
		}

		public ExplorerTrayCriteria ActiveExplorerSearchCriteria => _explorerSearchCriteria;

		public SearchTrayCriteria ActiveSearchCriteria => _criteria;

		public HelpTrayCriteria ActiveHelpSearchCriteria => _helpCriteria;

		public void SetExplorerSearchCriteria(ExplorerTrayCriteria criteria)
		{
			_explorerSearchCriteria = criteria;
			_change.ExplorerSearchCriteriaChanged = true;
			Trigger();
		}

		public void SetSearchCriteria(SearchTrayCriteria criteria)
		{
			SearchTrayCriteria previous = _criteria;
			_criteria = criteria;
			_change.SearchCriteriaChanged = true;
			// SearchReset is written on every call: true for a different search, false otherwise,
			// which clears an earlier pending reset.
			_change.CodeChange.SearchReset = !criteria.IsSameSearchAs(previous);
			Trigger();
		}

		public void SetHelpSearchCriteria(HelpTrayCriteria criteria)
		{
			_helpCriteria = criteria;
			_change.HelpSearchCriteriaChanged = true;
			Trigger();
		}

		public void ResetTestResults()
		{
			_change.TestResultsReset = true;
			Trigger();
		}
		#endregion

		#region Navigation
		public CodeReference ActiveReference
		{
			get => _activeReference;
			set
			{
				// Null becomes Empty. If the reference points at another open code, that code
				// becomes active and the workspace is saved; otherwise a plain Trigger follows.
				_activeReference = value ?? CodeReference.Empty;
				_change.ActiveReferenceChanged = true;

				if (SetActiveCode(_activeReference))
				{
					UpdateWorkspace();
					TriggerWorkspace();
					return;
				}

				Trigger();
			}
		}

		public ExecFrame ActiveExecFrame
		{
			get => _activeFrame;
			set
			{
				// Works as ActiveReference does, using the frame's own reference to choose the
				// code.
				_activeFrame = value ?? ExecFrame.Empty;
				_change.ActiveExecFrameChanged = true;

				if (SetActiveCode(_activeFrame.Reference))
				{
					UpdateWorkspace();
					TriggerWorkspace();
					return;
				}

				Trigger();
			}
		}

		public bool ShowPrivateScopeVariables
		{
			get => _showPrivateScope;
			set
			{
				_showPrivateScope = value;
				_change.DebuggerViewChanged = true;
				Trigger();
			}
		}

		public bool ShowContextLocks
		{
			get => _isLockingContexts;
			set
			{
				// Unlike ShowPrivateScopeVariables, an unchanged value raises nothing.
				if (value != _isLockingContexts)
				{
					_isLockingContexts = value;
					_change.DebuggerViewChanged = true;
					Trigger();
				}
			}
		}
		#endregion

		#region Preview
		public ICode PreviewCode { get; private set; }

		public bool HasPreview
		{
			get
			{
				// Library entries depend on a reachability check of the help URL's Light entry
				// with a one-second timeout, run on every read of this property.
				if (PreviewCode is EditorLibraryEntry entry)
				{
					Rhino.Runtime.Code.Display.UriSet helpUrl = entry.Card?.HelpURL;
					return helpUrl is not null
						&& StorageExtensions.IsReachable(helpUrl.Light, TimeSpan.FromSeconds(1));
				}

				return PreviewCode is not null;
			}
		}

		public async Task OpenCodePreview(ICode code, int delay)
		{
			if (code is null)
				return;

			if (PreviewSource.TryCreate(code, out PreviewSource preview))
			{
				// When a preview is already shown, the new one replaces it at once. Otherwise the
				// request waits delay milliseconds and is dropped if ClearPreviewCode ran in the
				// meantime.
				if (HasPreview)
				{
					SetPreviewSource(preview);
					return;
				}

				_previewRequest = preview;
				await Task.Delay(delay);
				if (_previewRequest is null)
					return;

				SetPreviewSource(preview);
			}
		}

		public void OpenPreview(ICode code)
		{
			if (code is null)
				return;

			SetPreviewCode(code);
			Trigger();
		}

		public void ClosePreview()
		{
			SetPreviewCode(null);
			Trigger();
		}

		private static bool CanPreview(ICode icode)
		{
			// Only library entries and codes that an editable registered language can load are
			// previewable.
			return icode is EditorLibraryEntry
				|| RCE.EditableRegisteredLanguages.WhereLoads(icode, false).Any();
		}

		private void SetPreviewSource(PreviewSource preview)
		{
			if (preview is null)
				return;

			// A code that is already open is activated rather than previewed.
			if (FindCode((ICode)preview)?.Code is Code existing)
			{
				ActivateCode(existing.Id);
				return;
			}

			SetPreviewCode(preview);
			Trigger();
		}

		private void SetPreviewCode(ICode code)
		{
			if (code is not null)
			{
				// A code that cannot be previewed is ignored without raising PreviewChanged; null
				// always clears the preview and raises it.
				if (!CanPreview(code))
					return;

				PreviewCode = code;
			}
			else
				PreviewCode = null;

			_change.PreviewChanged = true;
		}

		private void ClearPreviewCode()
		{
			// Always cancels a pending delayed preview, but flags a change only when a preview was
			// shown.
			_previewRequest = null;

			if (PreviewCode is null)
				return;

			_change.PreviewChanged = true;
			PreviewCode = null;
		}
		#endregion

		#region Notifications
		public Notification ActiveNotification
		{
			get => _activeNotification;
			set
			{
				SetActiveNotification(value);
				Trigger();
			}
		}

		public bool HasNotification => ActiveNotification != Notification.Empty;

		public void DismissNotification()
		{
			SetActiveNotification(Notification.Empty);
			Trigger();
		}

		private void SetActiveNotification(Notification n)
		{
			Notification notification = n ?? Notification.Empty;
			// Null is treated as Empty, and an equal notification is ignored, so the flag is
			// raised only on a real change.
			if ((_activeNotification ?? Notification.Empty).Equals(notification))
				return;

			_activeNotification = notification;
			_change.ActiveNotificationChanged = true;
		}
		#endregion

		#region Workspace
		public bool HasRecentCodes => m_workspace.RecentCodes.Count() > 0;

		public IEnumerable<RecentCode> GetRecentCodes() => m_workspace.RecentCodes.ToArray();

		public void ResetRecentCodes()
		{
			_change.WorkspaceChanged = true;
			m_workspace.RecentCodes.Clear();
			TriggerWorkspace();
		}

		public override void ReturnWorkspace()
		{
			// The workspace is saved before the codes are removed, so the persisted snapshot still
			// lists them; removed codes are disposed when the change is reset.
			ClearPreviewCode();
			UpdateWorkspace();

			foreach (StateCode stateCode in _codeStates.ToArray())
			{
				if (RemoveStateCode(stateCode) > -1)
					_change.RemoveCode(stateCode);
			}

			_activeCode = null;
			_change.ActiveCodeChanged = true;
			Refresh();
		}

		private void UpdateWorkspace()
		{
			// Only a project with storage can be persisted, by its Uri; otherwise the stored
			// project is cleared.
			if (HasProject && _activeProject.Project.Storage is IStorage storage)
				m_workspace.State.Project = storage.Uri;
			else
				m_workspace.State.Project = null;

			// The index is -1 when there is no active code, which the constructor treats as out of
			// range.
			m_workspace.State.ActiveCodeIndex = _codeStates.IndexOf(_activeCode);
			m_workspace.State.Codes = _codeStates.Select(sc => new Snapshot(sc.Code)).ToArray();
		}
		#endregion

		#region Triggers
		public void Refresh()
		{
			// A Busy editor stays Busy until every language passing the spec is ready.
			bool ready = RhinoCode.Languages.WherePasses(LanguageSpec).All(l => l.Status.IsReady);
			if (CurrentState != EditorState.Busy || ready)
				TrySetEditOrIdleState();

			Trigger();
		}

		public void Trigger(StateScope scope)
		{
			// Scope bits are only added, never cleared, before triggering.
			_change.SetScope(scope);
			Trigger();
		}

		public void TriggerBeginRestore()
		{
			// Restore is entered only from a state ordered before RestoringCode; repeated calls do
			// nothing.
			if (CurrentState < EditorState.RestoringCode)
			{
				CurrentState = EditorState.RestoringCode;
				Trigger();
			}
		}

		public void TriggerBeginRestore(IStateCode stateCode)
		{
			var sc = (StateCode)stateCode;
			if (CurrentState < EditorState.RestoringCode)
			{
				_change.CodeChange.Set(stateCode.Code);

				// The code being restored is made read-only and locked through its override flags
				// until TriggerEndRestore(stateCode) releases them.
				sc.OverrideReadOnly(true);
				_change.CodeChange.ReadonlyChanged = true;

				sc.OverrideLocked(true);
				_change.CodeChange.LockChanged = true;

				CurrentState = EditorState.RestoringCode;
				Trigger();
			}
		}

		public void TriggerEndRestore()
		{
			if (CurrentState == EditorState.RestoringCode)
			{
				SetEditOrIdleState();
				Trigger();
			}
		}

		public void TriggerEndRestore(IStateCode stateCode)
		{
			var sc = (StateCode)stateCode;
			if (CurrentState == EditorState.RestoringCode)
			{
				_change.CodeChange.Set(stateCode.Code);

				sc.OverrideReadOnly(false);
				_change.CodeChange.ReadonlyChanged = true;

				sc.OverrideLocked(false);
				_change.CodeChange.LockChanged = true;

				if (CurrentState != EditorState.EditingCode)
					CurrentState = EditorState.EditingCode;

				Trigger();
			}
		}

		public void TriggerBeginExecute(EditorState state)
		{
			// Execution can start from any state up to RestoringCode; the state changes before
			// RCE.OnGroupBeginExecute is called.
			if (CurrentState <= EditorState.RestoringCode)
			{
				CurrentState = state;
				RCE.OnGroupBeginExecute(EditorGroup, m_workspace.Id);
				Trigger();
			}
		}

		public void TriggerBeginExecute(EditorState state, IStateCode stateCode)
		{
			var sc = (StateCode)stateCode;
			if (CurrentState <= EditorState.RestoringCode)
			{
				_change.CodeChange.Set(stateCode.Code);

				// Locked contexts are cleared at both the start and the end of each run.
				sc.ResetLockedContexts();
				_change.CodeChange.DebuggerLockedContextsChange = true;

				sc.OverrideReadOnly(true);
				_change.CodeChange.ReadonlyChanged = true;

				sc.OverrideLocked(true);
				_change.CodeChange.LockChanged = true;

				CurrentState = state;
				RCE.OnGroupBeginExecute(EditorGroup, m_workspace.Id);
				Trigger();
			}
		}

		public void TriggerEndExecute()
		{
			if (CurrentState > EditorState.RestoringCode)
			{
				// The group is told the run ended only after this editor has triggered its own
				// update.
				SetEditOrIdleState();
				Trigger();
				RCE.OnGroupEndExecute(EditorGroup, m_workspace.Id);
			}
		}

		public void TriggerEndExecute(IStateCode stateCode)
		{
			var sc = (StateCode)stateCode;
			if (CurrentState > EditorState.RestoringCode)
			{
				_change.CodeChange.Set(stateCode.Code);

				sc.ResetLockedContexts();
				_change.CodeChange.DebuggerLockedContextsChange = true;

				sc.OverrideReadOnly(false);
				_change.CodeChange.ReadonlyChanged = true;

				sc.OverrideLocked(false);
				_change.CodeChange.LockChanged = true;

				// Diagnostics are reset after every run ends.
				_change.CodeChange.DiagnosticsReset = true;

				if (CurrentState != EditorState.EditingCode)
					CurrentState = EditorState.EditingCode;

				Guid id = sc.Code.Id;
				// Codes opened or locked while paused in this run, as marked by
				// TriggerDebuggerPaused, get their base read-only and lock flags released.
				foreach (StateCode dependent in _codeStates)
				{
					if (dependent.DependencyOf == id)
					{
						_change.CodeChange.DependentsChanged = true;
						dependent.SetReadOnly(false);
						dependent.SetLock(false);
					}
				}

				Trigger();
				RCE.OnGroupEndExecute(EditorGroup, m_workspace.Id);
			}
		}

		public void TriggerEndDebug()
		{
			using (Silent())
			{
				foreach (StateCode stateCode in _codeStates)
					stateCode.Code.DebugControls?.Stop();
			}
		}

		private void TriggerDebuggerAttached(StateCode stateCode)
		{
			// Only the first attach switches to DebuggingCode; later attaches are ignored while
			// debugging.
			if (CurrentState != EditorState.DebuggingCode)
			{
				RhinoCode.Logger.Info("Debugging started");

				_change.CodeChange.Set(stateCode.Code);

				stateCode.OverrideReadOnly(true);
				_change.CodeChange.ReadonlyChanged = true;

				stateCode.OverrideLocked(true);
				_change.CodeChange.LockChanged = true;

				_change.CodeChange.DebuggerChange = DebuggerStateChange.Attached;

				CurrentState = EditorState.DebuggingCode;
				RCE.OnGroupBeginExecute(EditorGroup, m_workspace.Id);
				Trigger();
			}
		}

		private void TriggerDebuggerDetached(StateCode stateCode)
		{
			if (CurrentState == EditorState.DebuggingCode)
			{
				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.DebuggerChange = DebuggerStateChange.Detached;
				// Ends through TriggerEndExecute(stateCode), which releases the overrides and the
				// dependents.
				TriggerEndExecute(stateCode);
			}
		}

		private void TriggerDebuggerPaused(StateCode stateCode, ExecFrame frame)
		{
			if (CurrentState == EditorState.DebuggingCode)
			{
				Guid dependencyId = stateCode.Code.Id;

				// The paused frame may be in another code. An unopened one is created read-only
				// and locked, marked as a dependency of the running code and inserted after the
				// active code; an open one other than the running code is locked the same way.
				var pausedCode = FindCode(frame.Reference) as StateCode;
				if (pausedCode is null)
				{
					if (frame.Reference.TryCreateCode(out Code code))
					{
						pausedCode = new StateCode(this, code, true, true);
						pausedCode.SetAsDependencyOf(dependencyId);
						AddStateCode(pausedCode, true);
						_change.StateChanged = true;
						_change.AddCode(pausedCode);
					}
				}
				else if (pausedCode.Code.Id != dependencyId)
				{
					pausedCode.SetAsDependencyOf(dependencyId);

					pausedCode.SetReadOnly(true);
					_change.CodeChange.ReadonlyChanged = true;

					pausedCode.SetLock(true);
					_change.CodeChange.LockChanged = true;
				}

				// A frame whose code cannot be created leaves the update untriggered.
				if (pausedCode is null)
					return;

				_change.CodeChange.Set(pausedCode.Code);
				_change.ActiveCodeChanged = SetActiveCode(pausedCode);
				_change.CodeChange.DebuggerChange = DebuggerStateChange.Paused;
				_change.CodeChange.DebuggerFrame = frame;
				Trigger();
			}
		}

		private void TriggerDebuggerChange(StateCode stateCode, DebuggerStateChange stateChange)
		{
			_change.CodeChange.Set(stateCode.Code);
			_change.CodeChange.DebuggerChange = stateChange;
			Trigger();
		}

		private void TriggerDebuggerBreakpointsChange(StateCode stateCode)
		{
			// Breakpoint, expression and locked-context updates are reported only for the active
			// code.
			if (IsActiveCode(stateCode))
			{
				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.DebuggerBreakpointsChanged = true;
				Trigger();
			}
		}

		private void TriggerDebuggerExpressionsChange(StateCode stateCode)
		{
			if (IsActiveCode(stateCode))
			{
				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.DebuggerExpressionsChanged = true;
				Trigger();
			}
		}

		private void TriggerDebuggerLockedContextsChange(StateCode stateCode)
		{
			if (IsActiveCode(stateCode))
			{
				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.DebuggerLockedContextsChange = true;
				Trigger();
			}
		}

		private void TriggerProfilerAttached(StateCode stateCode)
		{
			if (CurrentState != EditorState.ProfilingCode)
			{
				RhinoCode.Logger.Info("Profiling started");

				_change.CodeChange.Set(stateCode.Code);

				stateCode.OverrideReadOnly(true);
				_change.CodeChange.ReadonlyChanged = true;

				stateCode.OverrideLocked(true);
				_change.CodeChange.LockChanged = true;

				_change.CodeChange.ProfilerChange = ProfilerStateChange.Started;

				CurrentState = EditorState.ProfilingCode;
				RCE.OnGroupBeginExecute(EditorGroup, m_workspace.Id);
				Trigger();
			}
		}

		private void TriggerProfilerChange(StateCode stateCode, ProfilerStateChange stateChange)
		{
			_change.CodeChange.Set(stateCode.Code);
			_change.CodeChange.ProfilerChange = stateChange;
			Trigger();
		}

		private void TriggerProfilerDetached(StateCode stateCode)
		{
			if (CurrentState == EditorState.ProfilingCode)
			{
				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.ProfilerChange = ProfilerStateChange.Stopped;
				TriggerEndExecute(stateCode);
			}
		}

		private void TriggerReadOnlyChange(StateCode stateCode)
		{
			_change.CodeChange.Set(stateCode.Code);
			_change.CodeChange.ReadonlyChanged = true;
			Trigger();
		}

		private void TriggerTextChange(StateCode stateCode)
		{
			// Stopping and then starting restarts the 500 ms countdown. Edits at 0, 200 and 400 ms
			// lead to one diagnostics reset at about 900 ms.
			_codeDiagsResetTimer.Stop();

			_change.CodeChange.Set(stateCode.Code);
			_change.CodeChange.TextChanged = true;

			_codeDiagsResetTimer.Start();

			// Any edit dismisses the current notification.
			SetActiveNotification(Notification.Empty);
			Trigger();
		}

		private void TriggerDiagnosticsChange(StateCode stateCode)
		{
			TriggerWith(() =>
			{
				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.DiagnosticsChanged = true;
			});
		}

		private void TriggerDiagnosticsReset(StateCode stateCode)
		{
			TriggerWith(() =>
			{
				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.DiagnosticsReset = true;
			});
		}

		private void TriggerStorageChange(StateCode stateCode)
		{
			TriggerWith(() =>
			{
				// A storage change also puts the code on the recent list and saves the workspace.
				m_workspace.RecentCodes.Register(stateCode.Code);
				UpdateWorkspace();

				_change.CodeChange.Set(stateCode.Code);
				_change.CodeChange.StorageChanged = true;
			});
		}

		private void TriggerParamsChange(StateCode stateCode)
		{
			_change.CodeChange.Set(stateCode.Code);
			_change.CodeChange.ParamsChanged = true;
			// Parameter changes also reset diagnostics.
			_change.CodeChange.DiagnosticsReset = true;
			Trigger();
		}

		private void TriggerEnvironChange(StateCode stateCode)
		{
			_change.CodeChange.Set(stateCode.Code);
			_change.CodeChange.EnvironChanged = true;
			Trigger();
		}

		private void TriggerProjectChange(StateProject stateProject)
		{
			_change.ProjectChange.Set(stateProject.Project);
			// Project and library changes re-apply the project to every open code, and reset
			// diagnostics if any code took it.
			if (stateProject.TryUpdateCodeProjects())
				_change.CodeChange.DiagnosticsReset = true;

			_change.ProjectChange.ProjectChanged = true;
			Trigger();
		}

		private void TriggerProjectLibrariesChange(StateProject stateProject)
		{
			_change.ProjectChange.Set(stateProject.Project);
			if (stateProject.TryUpdateCodeProjects())
				_change.CodeChange.DiagnosticsReset = true;

			_change.ProjectChange.ProjectLibrariesChanged = true;
			Trigger();
		}

		private void TriggerProjectResourcesChange(StateProject stateProject)
		{
			_change.ProjectChange.Set(stateProject.Project);
			_change.ProjectChange.ProjectResourcesChanged = true;
			Trigger();
		}

		private void TriggerProjectStorageChange(StateProject stateProject)
		{
			_change.ProjectChange.Set(stateProject.Project);
			_change.ProjectChange.ProjectStorageChanged = true;
			Trigger();
		}

		private void TriggerProjectReadOnlyChange(StateProject stateProject)
		{
			_change.ProjectChange.Set(stateProject.Project);
			_change.ProjectChange.ProjectReadOnlyChange = true;
			Trigger();
		}
		#endregion

		#region Event handlers
		private void OnGroupBeginExecute(Guid groupId, Guid editorId)
		{
			if (EditorGroup == groupId)
			{
				// Events raised by this editor itself are ignored; only other editors in the same
				// group set IsGroupExecuting.
				if (m_workspace.Id == editorId)
					return;

				_change.StateChanged = true;
				IsGroupExecuting = true;
				Trigger();
			}
		}

		private void OnGroupEndExecute(Guid groupId, Guid editorId)
		{
			if (EditorGroup == groupId)
			{
				if (m_workspace.Id == editorId)
					return;

				_change.StateChanged = true;
				IsGroupExecuting = false;
				Trigger();
			}
		}

		/// <summary>
		/// Any platform registration re-triggers the current change.
		/// </summary>
		private void OnPlatformsChanged(Rhino.Runtime.Code.Platform.IPlatform _)
		{
			Trigger();
		}

		private void OnDelayedEditElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// System.Timers.Timer resets automatically by default, so without this Stop it would
			// repeat every 500 ms; Elapsed also runs on a thread-pool thread.
			_codeDiagsResetTimer.Stop();

			// The reset targets the active code, not necessarily the code that was edited.
			if (HasCode)
				TriggerDiagnosticsReset(_activeCode);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_codeDiagsResetTimer.Elapsed -= OnDelayedEditElapsed;
				_codeDiagsResetTimer.Dispose();

				RhinoCode.Platforms.Registered -= OnPlatformsChanged;

				RCE.GroupBeginExecute -= OnGroupBeginExecute;
				RCE.GroupEndExecute -= OnGroupEndExecute;

				// Codes are removed from the list, detached from the project and disposed directly
				// here, not through the change record.
				foreach (StateCode stateCode in _codeStates.ToArray())
				{
					RemoveStateCode(stateCode);
					stateCode.Dispose();
				}

				_activeCode = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Base for objects tied to an RCEState; m_state is set at construction and cleared by
		/// Dispose.
		/// </summary>
		public abstract class StateObject<TObject> : IDisposable
		{
			protected RCEState m_state;

			public StateObject(RCEState state)
			{
				m_state = state;
			}

			public void Dispose()
			{
				Dispose(true);
				// m_state is nulled after the derived cleanup, so an overridden Dispose(bool) can
				// still use it.
				GC.SuppressFinalize(this);
				m_state = null;
			}

			protected virtual void Dispose(bool disposing) { }
		}
	}
}
