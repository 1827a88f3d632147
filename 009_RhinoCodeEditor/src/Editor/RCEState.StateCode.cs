/*
 * Keeps one open Code under editor control. It adds read-only and lock flags on top of the code's
 * own state, connects the code, its storage, debug controls and profiler to handlers, and turns
 * each event into a call to one of RCEState's Trigger methods. The same object also receives
 * project context through TrySetProject and TryUnSetProject, which push argument inputs, libraries
 * or cross-code text references into the Code. Subscriptions made by the constructor are undone
 * only by Dispose.
 */
using System;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor
{
	partial class RCEState
	{
		private sealed class StateCode : StateObject<Rhino.Runtime.Code.Code>, IEquatable<StateCode>, IStateCode
		{
			/// <summary>
			/// Base flags come from construction, SetReadOnly and SetLock. Override flags are
			/// toggled by RCEState around restore, execution, debugging and profiling, so the two
			/// sets never overwrite each other.
			/// </summary>
			private bool _readOnly;
			private bool _overrideReadOnly;
			private bool _locked;
			private bool _overrideLocked;

			public Code Code { get; }
			/// <summary>
			/// True if any source says so. For example, a code with no storage is always read-only,
			/// whatever the flags.
			/// </summary>
			public bool ReadOnly => _readOnly || Code.Text.IsReadOnly || !Code.HasStorage || Code.Storage.IsReadOnly || _overrideReadOnly;
			public bool Locked => _locked || _overrideLocked;
			public bool IsAttached { get; private set; }
			/// <summary>
			/// Refreshed from Code.StoredStatus on every edit, parameter, diagnostic or storage
			/// event.
			/// </summary>
			public StorageStatus LastStoredStatus { get; private set; } = StorageStatus.Unknown;
			/// <summary>
			/// Id of the running code during whose debug pause this code was opened or locked;
			/// Guid.Empty otherwise.
			/// </summary>
			public Guid DependencyOf { get; private set; } = Guid.Empty;
			public ContextIdentityGroup LockedContexts { get; } = new ContextIdentityGroup();

			public StateCode(RCEState state, Code code, bool locked, bool readOnly) : base(state)
			{
				if (code is null)
					throw new ArgumentNullException(nameof(code));

				_locked = locked;
				_readOnly = readOnly;

				// Codes without their own controls share the state's DebugControls. This must
				// happen before SubscribeCode so that those controls get subscribed.
				if (!code.HasDebugControls)
					code.DebugControls = state.DebugControls;

				Code = code;

				LastStoredStatus = Code.StoredStatus;

				// Inputs are added before SubscribeCode, so this initial Add does not reach
				// OnCodeParamsChanged or raise a change in RCEState.
				SetCodeParamsFromServers();

				SubscribeCode();
			}

			public void SetReadOnly(bool readOnly)
			{
				_readOnly = readOnly;
			}

			public void OverrideReadOnly(bool readOnly)
			{
				_overrideReadOnly = readOnly;
			}

			public void SetLock(bool locked)
			{
				_locked = locked;
			}

			public void OverrideLocked(bool locked)
			{
				_overrideLocked = locked;
			}

			public void ResetLockedContexts()
			{
				// The handler is detached while clearing so the reset does not itself raise a
				// locked-contexts change; RCEState sets that flag explicitly.
				LockedContexts.CollectionChanged -= OnCodeDebuggerLockedContextsChanged;
				LockedContexts.Clear();
				LockedContexts.CollectionChanged += OnCodeDebuggerLockedContextsChanged;
			}

			public void SetAsDependencyOf(Guid id)
			{
				DependencyOf = id;
			}

			public bool TryUpdateProject(IProject project)
			{
				// || short-circuits, so the unset is tried only when the set returned false.
				return TrySetProject(project) || TryUnSetProject(project);
			}

			public bool TrySetProject(IProject project)
			{
				// Because any starts true and | does not short-circuit, both setters run and the
				// result is true whenever the project contains this code.
				bool any = true;

				if (project is null)
					return false;

				if (project.ContainsCode(Code))
					return any
						| TrySetCodeParams(project)
						| TrySetCodeLibraries(project);

				// Codes outside the project but inside one of its libraries get the library's
				// other codes as text references instead of parameters.
				if (project.Libraries.TryFindLibrary(Code, out ILanguageLibrary library))
					return TrySetCodeTextReferences(library);

				return false;
			}

			public bool TryUnSetProject(IProject project)
			{
				bool any = true;

				if (project is null)
					return false;

				if (project.ContainsCode(Code))
					return any
						| TryUnSetCodeParams(project)
						| TryUnSetCodeLibraries(project);

				if (project.Libraries.TryFindLibrary(Code, out ILanguageLibrary library))
					return TryUnSetCodeTextReferences(library);

				return false;
			}
			
			private bool TrySetCodeParams(IProject project)
			{
				// Inputs.Changed is detached during Set so replacing the arguments does not
				// trigger a params change, which would also reset diagnostics.
				Code.Inputs.Changed -= OnCodeParamsChanged;
				Code.Inputs.Set(project.Server.GetArguments(Code.Language.Id));
				Code.Inputs.Changed += OnCodeParamsChanged;
				return true;
			}
			
			private bool TrySetCodeLibraries(IProject project)
			{
				Code.Libraries.Set(project.Libraries);
				return true;
			}
			
			private bool TrySetCodeTextReferences(ILanguageLibrary library)
			{
				// Each library code except this one, matched by Uri, becomes a SourceCode; OfType
				// drops the null returned for this code.
				Code.Text.References.Set(library.GetCodes()
					.Select(c =>
					{
						if (c.Uri == Code.Uri)
							return null;

						if (c is not SourceCode sourceCode)
							return new SourceCode(c);

						return sourceCode;
					})
					.OfType<SourceCode>());
				return true;
			}

			private bool TryUnSetCodeParams(IProject _)
			{
				Code.Inputs.Changed -= OnCodeParamsChanged;
				// Unsetting restores the global project servers' arguments for the language, as at
				// construction.
				Code.Inputs.Set(RhinoCode.ProjectServers.GetArguments(Code.Language.Id));
				Code.Inputs.Changed += OnCodeParamsChanged;
				return true;
			}
			
			private bool TryUnSetCodeLibraries(IProject _)
			{
				Code.Libraries.Set(Array.Empty<ILanguageLibrary>());
				return true;
			}
			
			private bool TryUnSetCodeTextReferences(ILanguageLibrary _)
			{
				Code.Text.References.Clear();
				return true;
			}
			
			private void SetCodeParamsFromServers()
			{
				Code.Inputs.Add(RhinoCode.ProjectServers.GetArguments(Code.Language.Id));
			}

			private void SubscribeCode()
			{
				Code.StorageSet += OnCodeStorageSet;
				Code.Diagnostics.Changed += OnCodeDiagsChanged;
				Code.Text.Changed += OnCodeEdited;
				Code.Text.ReadOnlySet += OnCodeEditedReadOnly;
				Code.Inputs.Changed += OnCodeParamsChanged;
				Code.Outputs.Changed += OnCodeParamsChanged;

				// Storage, debug controls and profiler can be replaced later, so the *Set events
				// re-run these subscriptions on the new instance.
				if (Code.HasStorage)
					SubscribeCodeStorage(Code.Storage);

				Code.DebugControlsSet += OnCodeDebuggerControlsSet;
				if (Code.HasDebugControls)
					SubscribeCodeDebuggerControls(Code.DebugControls);

				Code.ProfilerSet += OnCodeProfilerSet;
				if (Code.HasProfiler)
					SubscribeCodeProfiler(Code.Profiler);

				Code.EnvironSet += OnCodeEnvironSet;
			}
			
			private void SubscribeCodeStorage(IStorage storage)
			{
				storage.Changed += OnCodeStorageChanged;
				// The handler is attached before events are enabled; the unsubscribe path disables
				// events first.
				storage.Events = true;
			}
			
			private void SubscribeCodeDebuggerControls(IDebugControls controls)
			{
				controls.Attached += OnCodeDebuggerControlsAttached;
				controls.Detached += OnCodeDebuggerControlsDetached;
				controls.Paused += OnCodeDebuggerControlsPaused;
				controls.Continued += OnCodeDebuggerControlsChanged;
				controls.SteppedOver += OnCodeDebuggerControlsChanged;
				controls.SteppedIn += OnCodeDebuggerControlsChanged;
				controls.SteppedOut += OnCodeDebuggerControlsChanged;
				controls.Resetted += OnCodeDebuggerControlsResetted;
				controls.Breakpoints.Changed += OnCodeDebuggerBreakpointsChanged;
				controls.Expressions.Changed += OnCodeDebuggerExpressionsChanged;
				LockedContexts.CollectionChanged += OnCodeDebuggerLockedContextsChanged;
			}
			
			private void SubscribeCodeProfiler(IProfiler profiler)
			{
				profiler.Attached += OnCodeProfilerAttached;
				profiler.Detached += OnCodeProfilerDetached;
				profiler.Resetted += OnCodeProfilerReset;
			}
			
			private void UnsubscribeCode()
			{
				Code.StorageSet -= OnCodeStorageSet;
				Code.Diagnostics.Changed -= OnCodeDiagsChanged;
				Code.Text.Changed -= OnCodeEdited;
				Code.Text.ReadOnlySet -= OnCodeEditedReadOnly;
				Code.Inputs.Changed -= OnCodeParamsChanged;
				Code.Outputs.Changed -= OnCodeParamsChanged;

				if (Code.HasStorage)
					UnsubscribeCodeStorage(Code.Storage);

				Code.DebugControlsSet -= OnCodeDebuggerControlsSet;
				if (Code.HasDebugControls)
					UnsubscribeCodeDebuggerControls(Code.DebugControls);

				Code.ProfilerSet -= OnCodeProfilerSet;
				if (Code.HasProfiler)
					UnsubscribeCodeProfiler(Code.Profiler);

				Code.EnvironSet -= OnCodeEnvironSet;
			}
			
			private void UnsubscribeCodeStorage(IStorage storage)
			{
				storage.Events = false;
				storage.Changed -= OnCodeStorageChanged;
			}
			
			private void UnsubscribeCodeDebuggerControls(IDebugControls controls)
			{
				controls.Attached -= OnCodeDebuggerControlsAttached;
				controls.Detached -= OnCodeDebuggerControlsDetached;
				controls.Paused -= OnCodeDebuggerControlsPaused;
				controls.Continued -= OnCodeDebuggerControlsChanged;
				controls.SteppedOver -= OnCodeDebuggerControlsChanged;
				controls.SteppedIn -= OnCodeDebuggerControlsChanged;
				controls.SteppedOut -= OnCodeDebuggerControlsChanged;
				controls.Resetted -= OnCodeDebuggerControlsResetted;
				controls.Breakpoints.Changed -= OnCodeDebuggerBreakpointsChanged;
				controls.Expressions.Changed -= OnCodeDebuggerExpressionsChanged;
				LockedContexts.CollectionChanged -= OnCodeDebuggerLockedContextsChanged;
			}
			
			private void UnsubscribeCodeProfiler(IProfiler profiler)
			{
				profiler.Attached -= OnCodeProfilerAttached;
				profiler.Detached -= OnCodeProfilerDetached;
				profiler.Resetted -= OnCodeProfilerReset;
			}

			/// <summary>
			/// Stored status is refreshed before triggering so listeners see the status after the
			/// edit.
			/// </summary>
			private void OnCodeEdited(Code _, Code.TextChangedArgs __)
			{
				LastStoredStatus = Code.StoredStatus;
				m_state.TriggerTextChange(this);
			}

			private void OnCodeEditedReadOnly(Code code, Code.TextReadOnlySetEventArgs args)
			{
				m_state.TriggerReadOnlyChange(this);
			}

			private void OnCodeParamsChanged(Code _)
			{
				LastStoredStatus = Code.StoredStatus;
				m_state.TriggerParamsChange(this);
			}

			private void OnCodeDiagsChanged(Code _)
			{
				LastStoredStatus = Code.StoredStatus;
				m_state.TriggerDiagnosticsChange(this);
			}

			/// <summary>
			/// Moves the storage subscription from the previous instance in the event args to the
			/// new one, if there is one.
			/// </summary>
			private void OnCodeStorageSet(Code code, Code.CodeStorageSetEventArgs e)
			{
				if (e.Previous is IStorage previous)
					UnsubscribeCodeStorage(previous);

				if (code.HasStorage)
					SubscribeCodeStorage(code.Storage);

				LastStoredStatus = Code.StoredStatus;

				m_state.TriggerStorageChange(this);
			}

			private void OnCodeStorageChanged(IStorage _, StorageChangedEventArgs e)
			{
				// Unloaded is reported as a read-only change. Renamed re-points breakpoints at the
				// new Uri before reloading. Touch and unlisted kinds are ignored.
				LastStoredStatus = Code.StoredStatus;
				
				switch (e.Kind)
				{
					case StorageChangeKind.Unloaded:
						m_state.TriggerReadOnlyChange(this);
						break;

					case StorageChangeKind.ReadOnlyUpdate:
					case StorageChangeKind.Textual:
					case StorageChangeKind.CommittingTouch:
					case StorageChangeKind.Destroyed:
						m_state.TriggerStorageChange(this);
						break;

					case StorageChangeKind.Renamed:
						var arg = (StorageRenamedEventArgs)e;
						Code.DebugControls?.Breakpoints.UpdateReferences(arg.Uri, Code);
						Code.TryLoad();
						break;

					case StorageChangeKind.Loaded:
						Code.TryLoad();
						break;

					case StorageChangeKind.Touch:
					default:
						break;
				}
			}
			
			/// <summary>
			/// Drops the old subscription, subscribes to the incoming controls, then reports a
			/// debugger reset.
			/// </summary>
			private void OnCodeDebuggerControlsSet(Code code, Code.DebugControlsSetEventArgs e)
			{
				if (e.Previous is IDebugControls previous)
					UnsubscribeCodeDebuggerControls(previous);

				if (Code.HasDebugControls)
					SubscribeCodeDebuggerControls(code.DebugControls);

				m_state.TriggerDebuggerChange(this, DebuggerStateChange.Reset);
			}
			
			private void OnCodeDebuggerControlsAttached(Guid id, IExecTracer _)
			{
				// One controls object may be shared by many codes, so every subscribed StateCode
				// sees Attached, and only the one whose Id matches marks itself attached.
				IsAttached = id == Code.Id;

				if (IsAttached)
					m_state.TriggerDebuggerAttached(this);
			}
			
			/// <summary>
			/// Only a code that recorded the attach reports the detach.
			/// </summary>
			private void OnCodeDebuggerControlsDetached(IExecTracer _)
			{
				if (IsAttached)
				{
					IsAttached = false;
					m_state.TriggerDebuggerDetached(this);
				}
			}
			
			private void OnCodeDebuggerControlsChanged(IDebugControls _)
			{
				if (IsAttached)
					m_state.TriggerDebuggerChange(this, DebuggerStateChange.Changed);
			}
			
			/// <summary>
			/// Passes the frame the current thread is stopped in, which may belong to another code.
			/// </summary>
			private void OnCodeDebuggerControlsPaused(IDebugControls controls)
			{
				if (IsAttached)
					m_state.TriggerDebuggerPaused(this, controls.Results.CurrentThread.CurrentFrame);
			}
			
			/// <summary>
			/// Unlike the other control events, a reset is reported whether or not this code is
			/// attached.
			/// </summary>
			private void OnCodeDebuggerControlsResetted(IDebugControls _)
			{
				m_state.TriggerDebuggerChange(this, DebuggerStateChange.Reset);
			}
			
			private void OnCodeDebuggerBreakpointsChanged(DebugBreakpointSet _)
			{
				m_state.TriggerDebuggerBreakpointsChange(this);
			}
			
			private void OnCodeDebuggerExpressionsChanged(DebugExpressionSet _)
			{
				m_state.TriggerDebuggerExpressionsChange(this);
			}

			private void OnCodeDebuggerLockedContextsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
			{
				m_state.TriggerDebuggerLockedContextsChange(this);
			}
			
			/// <summary>
			/// A profiler replacement is only re-subscribed, not reported to RCEState.
			/// </summary>
			private void OnCodeProfilerSet(Code code, Code.ProfilerSetEventArgs e)
			{
				if (e.Previous is IProfiler previous)
					UnsubscribeCodeProfiler(previous);

				if (Code.HasProfiler)
					SubscribeCodeProfiler(code.Profiler);
			}
			
			private void OnCodeProfilerAttached(Guid id, IExecTracer _)
			{
				// IsAttached is shared with the debugger path and uses the same Id match.
				IsAttached = id == Code.Id;

				if (IsAttached)
					m_state.TriggerProfilerAttached(this);
			}
			
			private void OnCodeProfilerDetached(IExecTracer _)
			{
				IsAttached = false;
				m_state.TriggerProfilerDetached(this);
			}
			
			private void OnCodeProfilerReset(IProfiler _)
			{
				m_state.TriggerProfilerChange(this, ProfilerStateChange.Reset);
			}
			
			private void OnCodeEnvironSet(Code code, Code.EnvironSetEventArgs args)
			{
				m_state.TriggerEnvironChange(this);
			}

			public static bool operator !=(StateCode left, StateCode right) => !(left == right);

			/// <summary>
			/// Null-safe: two nulls are equal, a null left is unequal to anything else, and
			/// otherwise Equals compares the wrapped Code.
			/// </summary>
			public static bool operator ==(StateCode left, StateCode right)
			{
				if (left is null)
				{
					if (right is null)
						return true;

					return false;
				}

				return left.Equals(right);
			}

			public bool Equals(StateCode other)
			{
				if (other is null)
					return false;

				return Code == other.Code;
			}

			public override bool Equals(object obj)
			{
				// With an object operand this binds to reference equality, so it is an identity
				// shortcut before Equals(StateCode).
				if (this == obj)
					return true;

				return Equals(obj as StateCode);
			}

			/// <summary>
			/// The hash follows Code so it agrees with Equals.
			/// </summary>
			public override int GetHashCode() => Code.GetHashCode();

			public bool IsDisposed { get; private set; }

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// Stop runs while still subscribed, so any debugger events it raises still
					// reach RCEState. The IsDisposed guard makes a second Dispose a no-op.
					if (!IsDisposed)
					{
						Code.DebugControls?.Stop();
						IsDisposed = true;
						UnsubscribeCode();
						Code.ExpireCache();
					}
				}
				// The base Dispose(bool) is empty; StateObject.Dispose then clears m_state.
				base.Dispose(disposing);
			}
		}
	}
}
