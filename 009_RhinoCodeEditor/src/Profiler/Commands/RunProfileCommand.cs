/*
 * Starts profiling of the active script by calling OnProfileRequested on the RCP window. The
 * command is enabled only when the profiler is stopped and the script is idle, has a profiler and
 * has at least one query.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using System.Linq;

namespace RhinoCodeEditor.Profiler.Commands
{
    /// <summary>
    /// P combined with Eto's Application modifier, the platform's primary command key.
    /// </summary>
    [CommandId("rhinocode.profiler.profileCode", key: Keys.P | Keys.Application)]
    internal class RunProfileCommand : ProfilerCommand
    {
        public RunProfileCommand()
            : base()
        {
            Title = Localization.LocalizeString("Profile", 354);
            Description = Localization.LocalizeString("Profile active script", 355);
        }

        public override void ExecuteWith(RCP rcp)
        {
            rcp.OnProfileRequested();
        }

        public override void UpdateState(RCP rcp)
        {
            base.UpdateState(rcp);

            // The base result is only narrowed, never widened. Outside the Stopped state the
            // command is off, and with no active code the base has already disabled it.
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
