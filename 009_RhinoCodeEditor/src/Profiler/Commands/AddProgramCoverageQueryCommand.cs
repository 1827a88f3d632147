/*
 * Binds the code-coverage query type to the generic add-query command, which supplies execution
 * and enabling; this class only sets the command id and the localized title and description.
 */
using Rhino.Runtime.Code.Execution.Profiling.Queries;
using Rhino.UI;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Profiler.Commands
{
    [CommandId("rhinocode.profiler.addCodeCoverageQuery")]
    internal class AddProgramCoverageQueryCommand : ProfilerAddQueryCommand<CodeCoverageQuery>
    {
        public AddProgramCoverageQueryCommand()
            : base()
        {
            Title = Localization.LocalizeString("Add Code Coverage Query", 342);
            Description = Localization.LocalizeString("Add profiler query to detect unused code sections in script", 343);
        }
    }
}
