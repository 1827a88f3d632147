/*
 * Opens an existing script. The user picks a storage site that can open code, the code is loaded
 * from it, and once its language is ready the entry is opened in the editor. A canceled pick or
 * failed load ends the command without a notice.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.openCode", Keys.O, true, true)]
internal sealed class CodeOpenCommand : WithEditorReadyNotEmbeddedCommand
{
	public CodeOpenCommand()
	{
		Title = Localization.LocalizeString("Open", 260);
		Description = Localization.LocalizeString("Open Script", 261);
	}

	public override async Task ExecuteWith(RCE rce)
	{
		if (await rce.SelectStorageSiteWhereCanOpenAsync<Form>() is { } site
			&& TryLoadCode(rce, site, out var entry))
		{
			await rce.WaitLanguageReadyAsync(entry);

			try
			{
				OpenItem(rce, entry);
			}
			catch (Exception ex)
			{
				RhinoCode.Logger.Error($"Error opening code | {ex}");
				rce.NotifyError(Localization.LocalizeString("Error opening script", 363));
			}
		}
	}
}
