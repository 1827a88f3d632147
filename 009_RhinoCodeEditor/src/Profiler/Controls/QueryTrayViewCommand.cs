/*
 * Plain BaseCommand type that QueryTrayView instantiates for its per-view remove-query button.
 */
using RhinoCodeEditor.Commands;

namespace RhinoCodeEditor.Profiler.Controls
{
    internal class QueryTrayViewCommand : BaseCommand
    {
    }
}
