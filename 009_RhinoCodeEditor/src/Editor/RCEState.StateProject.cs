/*
 * Keeps the open project under editor control. On creation it registers a valid publisher, loads
 * every resource assembly and subscribes to the project, its libraries, its resources and its
 * storage. Events from these become RCEState project Trigger calls, and replaced libraries,
 * resources or storage are re-subscribed through the *Set events. The Try*CodeProjects methods
 * apply the project to every open StateCode of the owning RCEState and report whether any code
 * took it. Dispose only unsubscribes; it leaves the project itself alone.
 */
using System;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor
{
	partial class RCEState
	{
		private sealed class StateProject : StateObject<IProject>, IEquatable<StateProject>, IStateProject
		{
			private bool _overrideReadOnly;

			/// <summary>
			/// Without storage the project is writable unless overridden.
			/// </summary>
			public bool ReadOnly => (Project.HasStorage && Project.Storage.IsReadOnly) || _overrideReadOnly;
			public IProject Project { get; private set; }
			/// <summary>
			/// Refreshed from Project.StoredStatus on project, library, resource and storage
			/// events.
			/// </summary>
			public StorageStatus LastStoredStatus { get; private set; } = Rhino.Runtime.Code.Storage.StorageStatus.Unknown;

			/// <summary>
			/// Throws on a null project before any subscription is made.
			/// </summary>
			public StateProject(RCEState state, IProject project) : base(state)
			{
				if (project is null)
					throw new ArgumentNullException(nameof(project));

				Project = project;

				if (project.Identity.Publisher.IsValid)
					RCE.Publishers.Register(project.Identity.Publisher);

				LastStoredStatus = project.StoredStatus;

				SubscribeProject();

				// Load results are discarded, so a resource that does not load does not stop
				// construction.
				foreach (var resource in Project.Resources)
					resource.TryLoadAssembly(out _);
			}
			
			public void OverrideReadOnly(bool readOnly)
			{
				_overrideReadOnly = readOnly;
			}

			/// <summary>
			/// ORs each code's result so every code is visited. For example, with three codes where
			/// only the second is in the project, the result is still true.
			/// </summary>
			public bool TryUpdateCodeProjects()
			{
				bool changed = false;
				// Enumerates RCEState's _codeStates directly; changing that list during the loop
				// would make the List enumerator throw.
				foreach (var code in m_state._codeStates)
				{
					changed |= code.TryUpdateProject(Project);
				}
				return changed;
			}
			
			public bool TrySetCodeProjects()
			{
				bool changed = false;
				foreach (var code in m_state._codeStates)
				{
					changed |= code.TrySetProject(Project);
				}
				return changed;
			}
			
			public bool TryUnSetCodeProjects()
			{
				bool changed = false;
				foreach (var code in m_state._codeStates)
				{
					changed |= code.TryUnSetProject(Project);
				}
				return changed;
			}

			private void SubscribeProject()
			{
				Project.Changed += OnProjectChanged;
				Project.LibrariesSet += OnProjectLibrariesSet;
				Project.ResourcesSet += OnProjectResourcesSet;
				Project.StorageSet += OnProjectStorageSet;

				SubscribeProjectLibraries(Project.Libraries);
				SubscribeProjectResources(Project.Resources);

				// Storage is optional; a project without it gets no storage events until
				// StorageSet supplies one.
				if (Project.HasStorage)
					SubscribeProjectStorage(Project.Storage);
			}

			private void SubscribeProjectLibraries(ProjectLibraries libraries)
			{
				libraries.Changed += OnProjectLibrariesChanged;
				// Event filtering is set to Add before events are switched on; unsubscribing only
				// switches them off.
				libraries.EventsFilter = Rhino.Runtime.Code.LibraryEventFilter.Add;
				libraries.Events = true;
			}
			
			private void SubscribeProjectResources(ProjectResources resources)
			{
				resources.Changed += OnProjectResourcesChanged;
			}
			
			private void SubscribeProjectStorage(IStorage storage)
			{
				storage.Changed += OnProjectStorageChanged;
				storage.Events = true;
			}
			
			private void UnsubscribeProject()
			{
				Project.Changed -= OnProjectChanged;
				Project.LibrariesSet -= OnProjectLibrariesSet;
				Project.ResourcesSet -= OnProjectResourcesSet;
				Project.StorageSet -= OnProjectStorageSet;

				UnsubscribeProjectLibraries(Project.Libraries);
				UnsubscribeProjectResources(Project.Resources);

				if (Project.HasStorage)
					UnsubscribeProjectStorage(Project.Storage);
			}
			
			private void UnsubscribeProjectLibraries(ProjectLibraries libraries)
			{
				libraries.Changed -= OnProjectLibrariesChanged;
				libraries.Events = false;
			}
			
			private void UnsubscribeProjectResources(ProjectResources resources)
			{
				resources.Changed -= OnProjectResourcesChanged;
			}
			
			private void UnsubscribeProjectStorage(IStorage storage)
			{
				// Events are switched off before the handler is removed, reversing the subscribe
				// order.
				storage.Events = false;
				storage.Changed -= OnProjectStorageChanged;
			}
			
			private void OnProjectChanged(ILibrary _)
			{
				// Status is refreshed before triggering so handlers read the current value.
				LastStoredStatus = Project.StoredStatus;
				m_state.TriggerProjectChange(this);
			}
			
			private void OnProjectLibrariesChanged(ProjectLibraries _0, ProjectLibrariesChangedEventArgs _1)
			{
				LastStoredStatus = Project.StoredStatus;
				m_state.TriggerProjectLibrariesChange(this);
			}
			
			private void OnProjectResourcesChanged(ProjectResources _0, ProjectResourcesChangedEventArgs args)
			{
				LastStoredStatus = Project.StoredStatus;
				// The new resource's assembly is loaded before listeners are told, as the
				// constructor does for existing resources.
				args.Resource.TryLoadAssembly(out _);
				m_state.TriggerProjectResourcesChange(this);
			}
			
			private void OnProjectLibrariesSet(IProject project, ProjectLibrariesSetEventArgs e)
			{
				// Handlers move from the previous collection in the event args to the project's
				// current one.
				if (e.Previous is ProjectLibraries prevLibs)
					UnsubscribeProjectLibraries(prevLibs);

				SubscribeProjectLibraries(project.Libraries);
				m_state.TriggerProjectLibrariesChange(this);
			}
			
			private void OnProjectResourcesSet(IProject project, ProjectResourcesSetEventArgs e)
			{
				if (e.Previous is ProjectResources prevRsrcs)
					UnsubscribeProjectResources(prevRsrcs);

				SubscribeProjectResources(project.Resources);
				m_state.TriggerProjectResourcesChange(this);
			}
			
			private void OnProjectStorageSet(IProject project, ProjectStorageSetEventArgs e)
			{
				if (e.Previous is IStorage prevStorage)
					UnsubscribeProjectStorage(prevStorage);

				if (project.HasStorage)
					SubscribeProjectStorage(project.Storage);

				LastStoredStatus = Project.StoredStatus;
				m_state.TriggerProjectStorageChange(this);
			}
			
			private void OnProjectStorageChanged(IStorage storage, StorageChangedEventArgs e)
			{
				LastStoredStatus = Project.StoredStatus;

				// Unloaded and ReadOnlyUpdate report a read-only change, and Textual,
				// CommittingTouch and Renamed report a storage change. Destroyed unstores the
				// project and Loaded reloads it from this storage, both without a direct trigger.
				switch (e.Kind)
				{
					case StorageChangeKind.Unloaded:
					case StorageChangeKind.ReadOnlyUpdate:
						m_state.TriggerProjectReadOnlyChange(this);
						break;

					case StorageChangeKind.Textual:
						m_state.TriggerProjectStorageChange(this);
						break;

					case StorageChangeKind.CommittingTouch:
						m_state.TriggerProjectStorageChange(this);
						break;

					case StorageChangeKind.Destroyed:
						Project.TryUnstore();
						break;

					case StorageChangeKind.Renamed:
						m_state.TriggerProjectStorageChange(this);
						break;

					case StorageChangeKind.Loaded:
						Project.TryLoad(storage);
						break;

					case StorageChangeKind.Touch:
					default:
						break;
				}
			}

			public bool Equals(StateProject other)
			{
				return false;
			}

			public static bool operator !=(StateProject left, StateProject right) => !(left == right);

			public static bool operator ==(StateProject left, StateProject right)
			{
				if (left is null)
				{
					if (right is null)
						return true;

					return false;
				}

				return left.Equals(right);
			}

			public override bool Equals(object obj) => Equals(obj as StateProject);

			public override int GetHashCode() => Project.GetHashCode();

			public bool IsDisposed { get; private set; }

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// Guarded so a second Dispose does not unsubscribe twice; the project itself
					// is not disposed.
					if (!IsDisposed)
					{
						IsDisposed = true;
						UnsubscribeProject();
					}
				}
				base.Dispose(disposing);
			}
		}
	}
}
