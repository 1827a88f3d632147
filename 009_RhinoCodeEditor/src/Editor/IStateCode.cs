/*
 * Open code in the editor state, with its last storage status, read-only and lock flags, and
 * locked contexts.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor;

interface IStateCode
{
  Code Code { get; }
  
  StorageStatus LastStoredStatus { get; }

  bool ReadOnly { get; }

  bool Locked { get; }

  ContextIdentityGroup LockedContexts { get; }
}
