/*
 * Changes the tests directory through undoable actions. CreateAction records the current directory
 * as undo target and the requested one as redo. SwitchTo applies a directory and shows the browser
 * only when one is set. The nested Action labels itself "Clear Tests" for a null target and
 * otherwise with the formatted directory.
 */
using System;
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

using Actions;
using Attributes;
using Controls;

[CommandId("editor.testsChangeDir")]
internal sealed class TestsChangeDirectoryCommand : ChangeDirectoryCommand
{
	public TestsChangeDirectoryCommand()
	{
		Title = LOC.STR("Change Tests Directory");
		Description = LOC.STR("Change tests directory");
	}
	
	public override ChangeDirectoryCommandAction CreateAction(RCE rce, Uri? directoryUri)
	{
		// A null directoryUri creates a clearing action.
		return new Action(this, rce.ActiveState.TestsDirectory, directoryUri);
	}

	protected override Task SwitchTo(RCE rce, Uri? directoryUri)
	{
		rce.ActiveState.TestsDirectory = directoryUri;
		// A null directory also hides the browser.
		rce.ActiveOptions.ShowBrowser = directoryUri is not null;
		
		return Task.CompletedTask;
	}

	protected override string GetSiteOpenPrompt()
	{
		return LOC.STR("Select Tests Directory");
	}
	
	public sealed class Action : ChangeDirectoryCommandAction
	{
		private static readonly string s_name = LOC.STR("Explore Tests {0}");
		private static readonly string s_clear = LOC.STR("Clear Tests");

		/// <summary>
		/// The redo URI is substituted for {0}; a null redo picks the clear label.
		/// </summary>
		public Action(ChangeDirectoryCommand command, Uri undoTo, Uri redoTo)
			: base(command, redoTo is null ? s_clear : string.Format(s_name, redoTo), undoTo, redoTo) { }
	}
}
