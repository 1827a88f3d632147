/*
 * Closes the profiler window through the RCP instance and is bound to Escape; it is enabled only
 * when the active script has a profiler and is not running.
 */
using Eto.Forms;
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.closeProfiler", key: Keys.Escape)]
    internal class CloseProfilerWindowCommand : ProfilerCommand
    {
        public CloseProfilerWindowCommand() : base()
        {
            Title = Localization.LocalizeString("Close Profiler", 346);
            Description = Localization.LocalizeString("Close profiler window", 347);
        }

        public override void ExecuteWith(RCP rcp) => rcp.Close();
    }
}
