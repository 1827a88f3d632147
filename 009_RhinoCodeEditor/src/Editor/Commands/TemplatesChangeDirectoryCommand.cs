/*
 * Changes the templates directory through undoable actions. CreateAction captures the current
 * directory as the undo target and the requested one as the redo target. SwitchTo applies a
 * directory and shows the browser only when one is set. The nested Action builds the menu label
 * from the target: a clear label for null, otherwise the formatted name.
 */
using System;
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

using Actions;
using Attributes;
using Controls;

[CommandId("editor.templatesChangeDir")]
internal sealed class TemplatesChangeDirectoryCommand : ChangeDirectoryCommand
{
	public TemplatesChangeDirectoryCommand()
	{
		Title = Localization.LocalizeString("Change Templates Directory", 110);
		Description = Localization.LocalizeString("Change templates directory", 111);
	}
	
	public override ChangeDirectoryCommandAction CreateAction(RCE rce, Uri? directoryUri)
	{
		// A null directoryUri builds an action that clears the directory.
		return new Action(this, rce.ActiveState.TemplatesDirectory, directoryUri);
	}

	protected override Task SwitchTo(RCE rce, Uri? directoryUri)
	{
		rce.ActiveState.TemplatesDirectory = directoryUri;
		// Clearing to null also hides the browser.
		rce.ActiveOptions.ShowBrowser = directoryUri is not null;
		
		return Task.CompletedTask;
	}

	protected override string GetSiteOpenPrompt()
	{
		return LOC.STR("Select Templates Directory");
	}
	
	public sealed class Action : ChangeDirectoryCommandAction
	{
		private static readonly string s_name = 
			Localization.LocalizeString("Explore Templates {0}", 657);
		private static readonly string s_clear = 
			Localization.LocalizeString("Clear Templates", 658);

		/// <summary>
		/// Example: redoTo null yields the clear label; any other URI is substituted for {0} in the
		/// explore label.
		/// </summary>
		public Action(ChangeDirectoryCommand command, Uri undoTo, Uri redoTo)
			: base(command, redoTo is null ? s_clear : string.Format(s_name, redoTo), undoTo, redoTo) { }
	}
}
