/*
 * Shows the active script's file in the system file browser and warns when its storage is not a
 * local file. The command stays disabled while the active script has no storage.
 */
using Rhino.UI;

using RhinoCodeEditor.Attributes;               

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.revealCode", Keys.None, true, true)]
internal sealed class CodeRevealCommand : WithCodeCommand
{
	/// <summary>
	/// Storage changes are in scope so the enabled state follows a script gaining or losing
	/// storage.
	/// </summary>
	public override StateScope StateScope { get; protected set; }
		= StateScope.CurrentStateChange | StateScope.ActiveCodeChange
		  | StateScope.PreviewChanged | StateScope.CodeStorageChange;

	public CodeRevealCommand()
	{
		Title = Localization.LocalizeString("Reveal in Finder", 280);
		Description = Localization.LocalizeString("Reveal active script in finder", 281);
	}

	public override Task ExecuteWith(RCE rce)
	{
		// An active script without storage does nothing here; UpdateState keeps the command
		// disabled in that case.
		if (rce.ActiveState.ActiveCode is { Code.HasStorage: true } active)
		{
			if (active.Code.Storage.Uri.IsFile)
				RCE.OpenFileBrowser(active.Code.Storage.Uri.ToPath());
			else
				rce.NotifyWarning(Localization.LocalizeString("Script is not stored in a local file", 284));
		}

		return Task.CompletedTask;
	}

	public override void UpdateState(RCE rce)
	{
		base.UpdateState(rce);

		Enabled = Enabled && rce.ActiveState.ActiveCode?.Code?.HasStorage == true;
	}
}
