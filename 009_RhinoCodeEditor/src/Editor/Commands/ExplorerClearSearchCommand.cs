/*
 * Resets the explorer's search criteria to the None value in the active state. The command is
 * enabled only after initialization and while the current search term is not empty.
 */
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Clears the explorer's search term; enabled while there is one.
/// </summary>
[CommandId("rhinocode.editor.explorerClearSearch", addToMenu: false)]
internal sealed class ExplorerClearSearchCommand : WithInitCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.ExplorerSearchCriteriaChanged;

    public ExplorerClearSearchCommand()
    {
        Title = L("Clear Search");
        Description = L("Clear explorer search");
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.ActiveState.SetExplorerSearchCriteria(ExplorerTrayCriteria.None);
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // &= keeps the base initialization check; a term of length 0 disables the command, since
        // there is nothing to clear.
        Enabled &= rce.ActiveState.ActiveExplorerSearchCriteria.SearchTerm.Length > 0;
    }
}
