// Stands in for the scripting runtime's storage event filter: which changes of a storage raise its Changed event.
using System;

namespace Rhino.Runtime.Code.Storage
{
  [Flags]
  public enum StorageEventFilter
  {
    None = 0,
    /// <summary>The storage's content changed.</summary>
    Changes = 1,
    /// <summary>The storage's attributes changed (its write time, its read-only flag).</summary>
    Attributes = 2,
  }
}
