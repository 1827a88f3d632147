/*
 * Adds one new instance of the query type to the active profiler. While the profiler is stopped,
 * it also narrows the inherited enabled state so that a query type already present cannot be added
 * twice.
 */
using Rhino.Runtime.Code.Execution.Profiling;

namespace RhinoCodeEditor.Profiler.Commands
{
    internal class ProfilerAddQueryCommand<TQuery> : ProfilerQueryCommand
        where TQuery : IQuery, new()
    {
        public override void ExecuteWith(IProfiler profiler) => profiler.Queries.Add(new TQuery());

        public override void UpdateState(IProfiler profiler)
        {
            if (RCPState.Stopped == RCP.State)
            {
                Enabled = Enabled && !profiler.Queries.Contains<TQuery>();
            }
        }
    }
}
