// Stands in for the scripting runtime code's runs inside a run group: the group begins on the code when it is made and ends when disposed; these hand it back as the scope the runs of a context share.
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public abstract partial class Code
  {
    public RunGroup RunWith(RunGroup group, ContextIdentity contextId) => group;

    public RunGroup RunWith(RunGroup group, RunContext context) => group;

    public DebugGroup DebugWith(DebugGroup group, ContextIdentity contextId) => group;

    public DebugGroup DebugWith(DebugGroup group, DebugContext context) => group;

    public ProfileGroup ProfileWith(ProfileGroup group, ContextIdentity contextId) => group;

    public ProfileGroup ProfileWith(ProfileGroup group, ProfileContext context) => group;
  }
}
