// Stands in for the scripting runtime's run groups: runs of one code held together (a node-editor solution), the code told when the group begins and when it ends.
using System;

namespace Rhino.Runtime.Code.Execution
{
  public class RunGroup : IDisposable
  {
    bool m_ended;

    public Code Code { get; }
    /// <summary>The context the group's runs share; null when each run brings its own.</summary>
    public RunContext Context { get; }

    public RunGroup(Code code) : this(code, null) { }

    /// <summary>Begins the group on the code.</summary>
    public RunGroup(Code code, RunContext context)
    {
      Code = code;
      Context = context;
      code.EnterRunGroup(this);
    }

    /// <summary>Ends the group on the code (once).</summary>
    public void Dispose()
    {
      if (m_ended)
        return;
      m_ended = true;
      Code.ExitRunGroup(this);
    }
  }

  public class DebugGroup : RunGroup
  {
    public DebugGroup(Code code) : base(code) { }

    public DebugGroup(Code code, DebugContext context) : base(code, context) { }
  }

  public class ProfileGroup : RunGroup
  {
    public ProfileGroup(Code code) : base(code) { }

    public ProfileGroup(Code code, ProfileContext context) : base(code, context) { }
  }
}
