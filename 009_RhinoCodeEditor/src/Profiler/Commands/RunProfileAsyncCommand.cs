/*
 * Asks the RCP window to profile the active script through OnProfileRequested, the same call
 * RunProfileCommand makes. The command is enabled only while the profiler is stopped and the
 * script has a profiler, is idle and has at least one query.
 */
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using System.Linq;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.profileCodeAsync")]
    internal class RunProfileAsyncCommand : ProfilerCommand
    {
        public RunProfileAsyncCommand()
            : base()
        {
            Title = Localization.LocalizeString("Profile (Async)", 352);
            Description = Localization.LocalizeString("Profile active script asynchronously", 353);
        }

        public override void ExecuteWith(RCP rcp)
        {
            rcp.OnProfileRequested();
        }

        public override void UpdateState(RCP rcp)
        {
            base.UpdateState(rcp);

            // Any state other than Stopped disables the command outright. When the profiler is
            // stopped but there is no active code, the base check has already set it to false.
            if (RCPState.Stopped == RCP.State)
            {
                var code = rcp.ActiveCode?.Code;

                if (code is not null)
                {
                    // in order to profile, there needs to be set at least one profiler query
                    Enabled = Enabled && code.Profiler.Queries.Any();
                }
            }
            else
            {
                Enabled = false;
            }
        }
    }
}
