/*
 * Base for profiler commands acting on the RCP window; by default enabled only when active code
 * exists, has a profiler and isn't executing.
 */
using RhinoCodeEditor.Commands;

namespace RhinoCodeEditor.Profiler.Commands
{
    internal abstract class ProfilerCommand : BaseCommand
    {
        public abstract void ExecuteWith(RCP rcp);

        public virtual void UpdateState(RCP rcp)
        {
            var code = rcp.ActiveCode?.Code;
            if (code is not null)
                Enabled = code.HasProfiler && !code.IsExecuting;
            else
                Enabled = false;
        }
    }
}
