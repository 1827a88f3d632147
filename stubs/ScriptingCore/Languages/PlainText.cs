// Stands in for the scripting runtime's plain-text code: text that is stored and edited but never built or run.
using System;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Languages
{
  public abstract class PlainText : Code
  {
    protected PlainText(ILanguage language) : base(language) { }

    public override bool IsCached() => true;

    public override bool IsCached(BuildContext context) => true;

    public override void ExpireCache() { }

    protected override void Compile(BuildContext context) { }

    protected override void Execute(RunContext context) => throw new NotSupportedException($"{Language} code can not be run");

    protected override void BeginStreams(RunContext context) { }

    protected override void EndStreams(ResetStreamPolicy resetPolicy) { }

    protected override void BeginTrace(IExecTracer tracer) { }

    protected override void EndTrace() { }
  }
}
