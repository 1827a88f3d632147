/*
 * Lists recently opened scripts in a picker, each wrapped in a CodeOpenTargetCodeCommand, and
 * stays disabled while there are none.
 */
using Rhino.UI;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.openRecentCode", Keys.T | Keys.Shift, true, true)]
internal sealed class CodeOpenRecentCommand : WithEditorReadyNotEmbeddedCommand
{
	/// <summary>
	/// Enabled state is re-evaluated on state, active-code and workspace changes, so the
	/// recent-codes check below follows those changes.
	/// </summary>
	public override StateScope StateScope { get; protected set; }
		= StateScope.CurrentStateChange | StateScope.ActiveCodeChange | StateScope.WorkspaceChanged;

	public CodeOpenRecentCommand()
	{
		Title = Localization.LocalizeString("Open Recent", 266);
		Description = Localization.LocalizeString("Open recently opened script", 267);
	}

	public override async Task ExecuteWith(RCE rce)
	{
		var commands = rce.ActiveState.GetRecentCodes().Select(rc => new CodeOpenTargetCodeCommand(rc));
		await rce.PromptPickDynamicCommandAsync(commands);
	}

	public override void UpdateState(RCE rce)
	{
		base.UpdateState(rce);

		// Keeps the base conditions and adds that the active state must have recent codes.
		Enabled = Enabled && rce.ActiveState.HasRecentCodes;
	}
}
