/*
 * Clears the tests directory and pushes an undoable action for it. The command is enabled only
 * while a tests directory is set.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;
using RhinoCodeEditor.Editor.Actions;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.testsClearDir")]
internal sealed class TestsClearDirectoryCommand : WithEditorReadyNotEmbeddedCommand
{
	public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.TestsDirectoryChanged;
	
	public TestsClearDirectoryCommand()
	{
		Title = LOC.STR("Clear Tests Explorer");
		Description = LOC.STR("Clears tests directories");
	}

	public override Task ExecuteWith(RCE rce)
	{
		// Created before clearing, so the action's undo target is the current directory.
		var action = rce.ActiveCommands.Find<TestsChangeDirectoryCommand>()
			.CreateAction(rce, null);
		rce.Actions.Push(action);
		// Set directly rather than via SwitchTo, so browser visibility is unchanged.
		rce.ActiveState.TestsDirectory = null;
		return Task.CompletedTask;
	}

	public override void UpdateState(RCE rce)
	{
		base.UpdateState(rce);
		Enabled &= rce.ActiveState.HasTestsDirectory;
	}
}
