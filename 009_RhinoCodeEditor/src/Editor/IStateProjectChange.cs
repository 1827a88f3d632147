/*
 * Project change details with flags for the project itself, its libraries, resources, storage and
 * read-only state.
 */
namespace RhinoCodeEditor.Editor;

interface IStateProjectChange
{
  Guid Id { get; }

  bool ProjectChanged { get; }

  bool ProjectLibrariesChanged { get; }
  
  bool ProjectResourcesChanged { get; }
  
  bool ProjectStorageChanged { get; }

  bool ProjectReadOnlyChange { get; }

  bool AnyChanges();
}
