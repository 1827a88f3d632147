/*
 * Clears the templates directory and records an undoable action for it, using the change-directory
 * command's action type. The command is enabled only while a templates directory is set.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;
using RhinoCodeEditor.Editor.Actions;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.templatesClearDir")]
internal sealed class TemplatesClearDirectoryCommand : WithEditorReadyNotEmbeddedCommand
{
	public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.TemplatesDirectoryChanged;
	
	public TemplatesClearDirectoryCommand()
	{
		Title = Localization.LocalizeString("Clear Templates", 659);
		Description = Localization.LocalizeString("Clears explorer directories", 660);
	}

	public override Task ExecuteWith(RCE rce)
	{
		// Built before clearing, so the action's undo target is the directory being removed;
		// pushing it lets the clear be undone.
		var action = rce.ActiveCommands.Find<TemplatesChangeDirectoryCommand>()
			.CreateAction(rce, null);
		rce.Actions.Push(action);
		// Set directly rather than through SwitchTo, so ShowBrowser is left unchanged.
		rce.ActiveState.TemplatesDirectory = null;
		return Task.CompletedTask;
	}

	public override void UpdateState(RCE rce)
	{
		base.UpdateState(rce);
		Enabled &= rce.ActiveState.HasTemplatesDirectory;
	}
}
