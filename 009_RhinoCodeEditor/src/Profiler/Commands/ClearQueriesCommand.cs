/*
 * Command that clears all queries from the active code's query tray, enabled only while that tray
 * holds more than one view.
 */
using RhinoCodeEditor.Attributes;
using System.Linq;
using RhinoCodeEditor.Profiler.Controls;

namespace RhinoCodeEditor.Profiler.Commands;

/// <summary>
/// Profiler command that clears all queries from the editor.
/// </summary>
[CommandId("rhinocode.profiler.clearQueries")]
class ClearQueriesCommand : ProfilerCommand
{
    public ClearQueriesCommand()
    {
        Title = Rhino.UI.Localization.LocalizeString("Remove All Queries", 324);
        Description = Rhino.UI.Localization.LocalizeString("Remove all profiler queries", 325);
    }

    public override void ExecuteWith(RCP rcp)
    {
        // With no active code the call is skipped, so executing does nothing.
        rcp.ActiveCode?.Tray.ClearQueries();
    }

    public override void UpdateState(RCP rcp)
    {
        base.UpdateState(rcp);

        if (rcp.ActiveCode is { } code)
        {
            // The &= keeps any disable set by base.UpdateState; a tray with exactly one view turns
            // the command off.
            Enabled &= code.Tray.GetViews().Count() > 1;
        }
    }
}
