// Stands in for the scripting runtime code's part in run groups: whether it runs inside one, and the hooks a language has at a group's begin and end.
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public abstract partial class Code
  {
    /// <summary>Whether the code's runs are inside a run group.</summary>
    protected bool m_inRunGroup;

    internal void EnterRunGroup(RunGroup runGroup)
    {
      BeginRunGroup(runGroup);
      m_inRunGroup = true;
    }

    internal void ExitRunGroup(RunGroup runGroup)
    {
      m_inRunGroup = false;
      EndRunGroup(runGroup);
    }

    protected virtual void BeginRunGroup(RunGroup runGroup) { }

    protected virtual void EndRunGroup(RunGroup runGroup) { }
  }
}
