/*
 * Reverts the active script by calling Load on it when its stored status is set, and warns instead
 * when it has never been stored.
 */
using Rhino.UI;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.revertCode", Keys.None, true, true)]
internal sealed class CodeRevertCommand : WithCodeWriteCommand
{
	public CodeRevertCommand()
	{
		Title = Localization.LocalizeString("Revert", 285);
		Description = Localization.LocalizeString("Revert active script to last saved", 286);
	}

	public override Task ExecuteWith(RCE rce)
	{
		if (rce.ActiveState.ActiveCode?.Code is { } code)
		{
			// StorageStatus.None marks code with nothing saved to revert to.
			if (code.StoredStatus != Rhino.Runtime.Code.Storage.StorageStatus.None)
				code.Load();
			else
				rce.NotifyWarning(Localization.LocalizeString("Script is not stored yet", 287));
		}

		return Task.CompletedTask;
	}
}
