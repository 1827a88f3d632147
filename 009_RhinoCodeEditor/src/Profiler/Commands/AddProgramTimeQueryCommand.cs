/*
 * Binds the duration query type to the generic add-query command, which handles execution and
 * enabling; this class supplies only the id and localized texts.
 */
using Rhino.Runtime.Code.Execution.Profiling.Queries;
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.addCodeTimeQuery")]
    internal class AddProgramTimeQueryCommand : ProfilerAddQueryCommand<CodeDurationQuery>
    {
        public AddProgramTimeQueryCommand()
            : base()
        {
            Title = Localization.LocalizeString("Add Time Query", 344);
            Description = Localization.LocalizeString("Add profiler query to measure total execution time", 345);
        }
    }
}
