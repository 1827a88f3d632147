/*
 * Routes RCP-level calls to the active code's profiler. Execution is skipped without active code.
 * A state update first runs the base enabled check, then lets subclasses narrow it using the
 * profiler.
 */
using Rhino.Runtime.Code.Execution.Profiling;

namespace RhinoCodeEditor.Profiler.Commands
{
    internal abstract class ProfilerQueryCommand : ProfilerCommand
    {
        public abstract void ExecuteWith(IProfiler profiler);

        public abstract void UpdateState(IProfiler profiler);

        public override void ExecuteWith(RCP rcp)
        {
            if (rcp.ActiveCode is { } activeCode)
                ExecuteWith(activeCode.Profiler);
        }

        public override void UpdateState(RCP rcp)
        {
            base.UpdateState(rcp);
            
            if (rcp.ActiveCode is { } activeCode)
                UpdateState(activeCode.Profiler);
        }
    }
}
