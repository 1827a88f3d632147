// Stands in for the scripting runtime's run groups: runs of one code held together (a node-editor solution), the code told when the group begins and when it ends, console writes going into the context's streams meanwhile.
using System;

namespace Rhino.Runtime.Code.Execution
{
  public class RunGroup : IDisposable
  {
    bool m_ended;
    readonly System.IO.TextWriter m_out;
    readonly System.IO.TextWriter m_error;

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
      // While the group is open, console writes of its runs (a script's Print) go into the context's streams.
      if (context?.HasOutputStream == true)
      {
        m_out = Console.Out;
        Console.SetOut(new System.IO.StreamWriter(context.OutputStream, new System.Text.UTF8Encoding(false), 1024, true) { AutoFlush = true });
      }
      if (context?.HasErrorStream == true)
      {
        m_error = Console.Error;
        Console.SetError(new System.IO.StreamWriter(context.ErrorStream, new System.Text.UTF8Encoding(false), 1024, true) { AutoFlush = true });
      }
    }

    /// <summary>Ends the group on the code (once).</summary>
    public void Dispose()
    {
      if (m_ended)
        return;
      m_ended = true;
      Code.ExitRunGroup(this);
      if (m_out is not null)
        Console.SetOut(m_out);
      if (m_error is not null)
        Console.SetError(m_error);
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
