// Stands in for the scripting runtime's set of execution contexts (the ones a debugger keeps locked, for example), telling of each change.
using System.Collections.ObjectModel;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public sealed class ContextIdentityGroup : ObservableCollection<ContextIdentity>
  {
  }
}
