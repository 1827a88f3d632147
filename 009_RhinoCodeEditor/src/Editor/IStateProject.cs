/*
 * Open project with its last storage status and a read-only flag.
 */
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor;

interface IStateProject
{
  IProject Project { get; }

  StorageStatus LastStoredStatus { get; }

  bool ReadOnly { get; }
}
