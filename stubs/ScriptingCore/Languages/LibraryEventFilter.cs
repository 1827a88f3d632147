// Stands in for the scripting runtime's library event filter: which changes of a library raise its events.
using System;

namespace Rhino.Runtime.Code
{
  [Flags]
  public enum LibraryEventFilter
  {
    None = 0,
    CodeAdded = 1,
    Add = 2,
    /// <summary>A change of any item of the library.</summary>
    AnyItem = 4,
  }
}
